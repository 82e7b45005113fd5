using System;
using System.Collections.Generic;
using System.Text;
using Core.Data.Database.Providers;

namespace Core.Helpers {
	/// <summary>
	/// Reads a whole CSV text through the source, then hands it out row by row and cell by cell.
	/// Cells are split on commas; a quoted cell may hold commas, line breaks and "" for a quote.
	/// Blank lines are skipped.
	/// </summary>
	public class CSVParser : IDisposable {
		private string m_text;
		private int m_position;
		private List<string> m_row;
		private int m_cell;

		public CSVParser(string location, SourceType source) {
			switch(source) {
				case SourceType.File:
					m_text = Env.File.ReadAllText(location);
					break;
				case SourceType.WebService:
					m_text = Env.WebClient.GetText(location);
					break;
				case SourceType.AndroidArchive:
					m_text = Env.WebClient.GetArchiveFile(location);
					break;
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Moves to the next row; false once the text is used up.
		/// </summary>
		public bool NextRow() {
			m_row = null;
			m_cell = 0;
			while(m_text != null && m_position < m_text.Length) {
				var row = ReadRow();
				if(row.Count > 1 || row[0].Length > 0) {
					m_row = row;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The next cell of the current row, or null past its end.
		/// </summary>
		public string ReadString() {
			if(m_row == null || m_cell >= m_row.Count) {
				return null;
			}
			return m_row[m_cell++];
		}

		private List<string> ReadRow() {
			var row = new List<string>();
			var cell = new StringBuilder();
			bool quoted = false;
			while(m_position < m_text.Length) {
				char c = m_text[m_position++];
				if(quoted) {
					if(c != '"') {
						cell.Append(c);
					} else if(m_position < m_text.Length && m_text[m_position] == '"') {
						cell.Append('"');
						m_position++;
					} else {
						quoted = false;
					}
				} else if(c == '"') {
					quoted = true;
				} else if(c == ',') {
					row.Add(cell.ToString());
					cell.Length = 0;
				} else if(c == '\n') {
					break;
				} else if(c != '\r') {
					cell.Append(c);
				}
			}
			row.Add(cell.ToString());
			return row;
		}

		public void Dispose() {
			m_text = null;
			m_row = null;
		}
	}
}
