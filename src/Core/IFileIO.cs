namespace Core
{
    /// @brief Abstraction to decouple the game from clunky static Unity file API
    ///  * To be used generally with file I/O functionality
    public interface IFileIO
    {
        /// <summary>
        /// These overloads write either raw bytes or text to the same location.
        /// </summary>
        void Write(string fileLocation, byte[] content);
        void Write(string fileLocation, string content);

        byte[] ReadAllBytes(string fileLocation);
        string ReadAllText(string fileLocation);
        /// <summary>
        /// ReadAllLines returns one string for each line.
        /// </summary>
        string[] ReadAllLines(string fileLocation);

        bool Exists(string fileLocation);
        /// <summary>
        /// Check for the directory before writing files into it.
        /// </summary>
        bool DirectoryExists(string directoryLocation);
        void CreateDirectory(string directoryLocation);
    }
}
