using System;
using System.Security.Cryptography;
using System.Text;
using Ionic.Zlib;
using JsonFx.Json;

namespace Core.Helpers {
	/// <summary>
	/// JSON goes through JsonFx as UTF-8. The binary form (saved state, friend data, mail) is that
	/// text gzip-compressed; the plain form (data-set files) is the text itself. The post- and
	/// preprocessor see the JSON text just after writing and just before reading.
	/// </summary>
	public static class Data {
		private const int MaxDepth = 50;

		public static byte[] SerialiseJsonBinary(this object data, bool binary, Func<string, string> postprocessor = null) {
			var json = new StringBuilder();
			new JsonWriter(json, new JsonWriterSettings { MaxDepth = MaxDepth }).Write(data);
			string text = postprocessor != null ? postprocessor(json.ToString()) : json.ToString();
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			return binary ? GZipStream.CompressBuffer(bytes) : bytes;
		}

		/// <summary>
		/// The binary form by default, as friend data is read back in the form it was saved.
		/// </summary>
		public static T DeserialiseJson<T>(byte[] data, bool binary = true, Func<string, string> preprocessor = null) {
			byte[] bytes = binary ? GZipStream.UncompressBuffer(data) : data;
			string text = Encoding.UTF8.GetString(bytes);
			if(preprocessor != null) {
				text = preprocessor(text);
			}
			return new JsonReader(text).Deserialize<T>();
		}

		/// <summary>
		/// AES with a key made from the device id; the random IV leads the result.
		/// </summary>
		public static byte[] EncryptForUserDevice(byte[] data) {
			using(var aes = CreateDeviceCipher()) {
				aes.GenerateIV();
				using(var encryptor = aes.CreateEncryptor()) {
					byte[] body = encryptor.TransformFinalBlock(data, 0, data.Length);
					byte[] result = new byte[aes.IV.Length + body.Length];
					Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
					Buffer.BlockCopy(body, 0, result, aes.IV.Length, body.Length);
					return result;
				}
			}
		}

		public static byte[] DecryptForUserDevice(byte[] data) {
			using(var aes = CreateDeviceCipher()) {
				byte[] iv = new byte[aes.BlockSize / 8];
				Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
				aes.IV = iv;
				using(var decryptor = aes.CreateDecryptor()) {
					return decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
				}
			}
		}

		private static Aes CreateDeviceCipher() {
			var aes = Aes.Create();
			using(var sha = SHA256.Create()) {
				aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(Env.deviceID));
			}
			return aes;
		}
	}
}
