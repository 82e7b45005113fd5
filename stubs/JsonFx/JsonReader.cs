// Stands in for the JsonFx.Json library: JsonReader (JsonFx 1.x shape) and JsonDeserializationException, reading
// through Newtonsoft.Json with the conventions of JsonConventions.
using System;
using System.IO;
using Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonDeserializationException : Exception
	{
		public JsonDeserializationException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	public class JsonReader
	{
		private readonly string input;

		public JsonReader(string input)
		{
			this.input = input;
		}

		public T Deserialize<T>()
		{
			return (T)Deserialize(typeof(T));
		}

		/// <summary>
		/// Malformed JSON, or JSON that does not fit the type, throws JsonDeserializationException.
		/// </summary>
		public object Deserialize(Type type)
		{
			try
			{
				using (var reader = new JsonTextReader(new StringReader(input)))
				{
					return JsonConventions.CreateSerializer().Deserialize(reader, type);
				}
			}
			catch (JsonException e)
			{
				throw new JsonDeserializationException(e.Message, e);
			}
		}
	}
}
