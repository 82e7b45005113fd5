/*
 * Reads and writes files, encrypting content with Data.EncryptForUserDevice and decrypting it with
 * Data.DecryptForUserDevice. Paths containing "streamingassets", in any letter case, skip this and
 * are read and written as plain files. For other paths, text reads decode the decrypted bytes as
 * UTF-8, and string writes encode to UTF-8 and go through the byte overload. Every write goes to a
 * ".tmp" sibling first and then replaces the target.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Core;
using Core.Helpers;

public class CoreEncryptedFileIO : IFileIO {	
	#region IFileIO implementation
	public string[] ReadAllLines (string fileLocation) {
		if (File.Exists(fileLocation)) {
			// The path is lowercased before the check, so "StreamingAssets" also matches; these
			// files are written unencrypted, so they are read straight from disk.
			if (fileLocation.ToLower().Contains("streamingassets"))
				return File.ReadAllLines(fileLocation);
			
			List<string> lines = new List<string>();
			// Other files are decrypted through ReadAllText and split with StringReader, which
			// breaks on \n, \r\n or \r, so "a\r\nb" yields two lines.
			using (StringReader reader = new StringReader(ReadAllText(fileLocation))) {
				string line;
				while ((line = reader.ReadLine()) != null)
					lines.Add(line);
			}
			return lines.ToArray();
		}
		
		// A missing file throws rather than returning null or an empty array, as ReadAllText and
		// ReadAllBytes also do.
		throw new FileNotFoundException(fileLocation);
	}
	public string ReadAllText (string fileLocation) {
		if (File.Exists(fileLocation)) {
			if (fileLocation.ToLower().Contains("streamingassets")) {
				return (File.ReadAllText(fileLocation));
			}
			
			// ReadAllBytes decrypts here, so the BOM check below sees plaintext.
			byte [] content = ReadAllBytes(fileLocation);
			int offset = 0;
			int length = content.Length;
			
			if (length >= 3 && content[0] == 0xEF && content[1] == 0xBB && content[2] == 0xBF) { // Byte Order Mark test
				offset += 3;
				length -= 3;
			}
			
			// Example: decrypted bytes EF BB BF 41 give offset 3, length 1 and the string "A".
			return Encoding.UTF8.GetString(content, offset, length);
		}
		throw new FileNotFoundException(fileLocation);
	}
	public void Write (string fileLocation, string content) {
		// Plain paths are written as text, using the same temp-then-move steps as the byte
		// overload.
		if (fileLocation.ToLower().Contains("streamingassets")) {
			string newFileLocation = fileLocation + ".tmp";
			
			if (File.Exists(newFileLocation))
				File.Delete(newFileLocation);
			File.WriteAllText(newFileLocation, content);
			
			if (File.Exists(fileLocation))
				File.Delete(fileLocation);
			File.Move(newFileLocation, fileLocation);
		} else {
			// Null or empty content becomes a null array, which the byte overload treats as a
			// delete, so Write(path, "") removes the file instead of writing an empty one.
			byte [] write = string.IsNullOrEmpty(content) ? null : Encoding.UTF8.GetBytes(content);
			Write(fileLocation, write);
		}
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
		if (content != null) {

			// Writing to a ".tmp" sibling first leaves the existing file untouched if the write
			// fails; a stale temp file from an earlier run is removed so WriteAllBytes starts
			// fresh.
			string newFileLocation = fileLocation + ".tmp";
			
			if (File.Exists(newFileLocation))
				File.Delete(newFileLocation);
			
			if (fileLocation.ToLower().Contains("streamingassets"))
				File.WriteAllBytes(newFileLocation, content);
			else
				File.WriteAllBytes(newFileLocation, Data.EncryptForUserDevice(content));	
			
			// File.Move throws when the destination exists, so the old file is deleted just before
			// the rename.
			if (File.Exists(fileLocation))
				File.Delete(fileLocation);
			File.Move(newFileLocation, fileLocation);
		} else {
			// A null array deletes the target, and File.Delete does not throw if the file is
			// already gone.
			File.Delete(fileLocation);
		}
	}	
	
	public byte [] ReadAllBytes (string fileLocation) {
		if (File.Exists(fileLocation)) {
			if (fileLocation.ToLower().Contains("streamingassets")) {
				return File.ReadAllBytes(fileLocation);
			}
			
			// Every file outside streamingassets is expected in the form Write produces and is
			// decrypted before it is returned.
			return Data.DecryptForUserDevice(File.ReadAllBytes(fileLocation));
		}
		throw new FileNotFoundException(fileLocation);
	}
	#endregion
	
}
