// Stands in for the JsonFx.Json library: JsonWriter and JsonWriterSettings (JsonFx 1.x shape), writing through
// Newtonsoft.Json with the conventions of JsonConventions.
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonWriterSettings
	{
		public JsonWriterSettings()
		{
			MaxDepth = 25;
		}

		public bool PrettyPrint { get; set; }

		/// <summary>
		/// Deepest nesting of objects and arrays that may be written; deeper throws.
		/// </summary>
		public int MaxDepth { get; set; }
	}

	public class JsonWriter
	{
		private readonly StringBuilder output;
		private readonly JsonWriterSettings settings;

		public JsonWriter(StringBuilder output, JsonWriterSettings settings)
		{
			this.output = output;
			this.settings = settings;
		}

		public void Write(object value)
		{
			using (var writer = new DepthLimitedWriter(new StringWriter(output), settings.MaxDepth))
			{
				var serializer = JsonConventions.CreateSerializer();
				serializer.Formatting = settings.PrettyPrint ? Formatting.Indented : Formatting.None;
				serializer.Serialize(writer, value);
			}
		}

		private class DepthLimitedWriter : JsonTextWriter
		{
			private readonly int maxDepth;

			public DepthLimitedWriter(TextWriter textWriter, int maxDepth) : base(textWriter)
			{
				this.maxDepth = maxDepth;
			}

			public override void WriteStartObject()
			{
				CheckDepth();
				base.WriteStartObject();
			}

			public override void WriteStartArray()
			{
				CheckDepth();
				base.WriteStartArray();
			}

			private void CheckDepth()
			{
				if (Top >= maxDepth)
				{
					throw new JsonSerializationException("The maximum depth of " + maxDepth + " was exceeded.");
				}
			}
		}
	}
}
