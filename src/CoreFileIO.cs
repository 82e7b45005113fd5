/*
 * Plain-file counterpart to the encrypted file reader and writer. Reads go straight to System.IO
 * and throw FileNotFoundException when the path is missing. Both Write overloads stage content in
 * a ".tmp" sibling and then move it into place, deleting the old file first because File.Move
 * won't overwrite.
 */
using System.IO;

using Core;

public class CoreFileIO : IFileIO {
		
	#region IFileIO implementation
	public string[] ReadAllLines (string fileLocation) {
		if (File.Exists(fileLocation))
			return File.ReadAllLines(fileLocation);
		
		throw new FileNotFoundException(fileLocation);
	}
	public string ReadAllText (string fileLocation) {
		if (File.Exists(fileLocation)) {
			return File.ReadAllText(fileLocation);
		}
		throw new FileNotFoundException(fileLocation);
	}
	public void Write (string fileLocation, string content) {
		// Unlike the encrypted writer, null or empty text is not turned into a delete; it is
		// written to disk as given.
		string newFileLocation = fileLocation + ".tmp";
		
		if (File.Exists(newFileLocation))
			File.Delete(newFileLocation);
		File.WriteAllText(newFileLocation, content);
		
		if (File.Exists(fileLocation))
			File.Delete(fileLocation);
		File.Move(newFileLocation, fileLocation);
	}
	public bool Exists (string fileLocation) {
		return File.Exists(fileLocation);
	}
	public void CreateDirectory (string directoryLocation) {
		Directory.CreateDirectory(directoryLocation);
	}
	public bool DirectoryExists (string directoryLocation) {
		return Directory.Exists(directoryLocation);
	}
	
	public void Write (string fileLocation, byte[] content) {
		string newFileLocation = fileLocation + ".tmp";
		
		if (File.Exists(newFileLocation))
			File.Delete(newFileLocation);
		
		File.WriteAllBytes(newFileLocation, content);
		
		// The target is removed just before the move, so between these two steps only the .tmp
		// copy exists.
		if (File.Exists(fileLocation))
			File.Delete(fileLocation);
		File.Move(newFileLocation, fileLocation);
	}	
	
	public byte [] ReadAllBytes (string fileLocation) {
		if (File.Exists(fileLocation)) {
			return File.ReadAllBytes(fileLocation);
		}
		throw new FileNotFoundException(fileLocation);
	}
	#endregion
	
}
