/*
 * Supplies localized string entities read from a CSV table. Get builds the path from the base
 * location and language suffix, switches to the "en" table when that file is missing, and yields
 * one StringType per row: the first column becomes the id and the second the text.
 */
using System;
using System.Collections.Generic;
namespace Core.Data.Database.Providers {
	public class StringTableProvider : IDataProvider, IDataProvider<MelviNex.DataEntities.StringType> {
		string									m_location;
		string									m_languageSuffix;
		SourceType								m_sourceType;
		
		public StringTableProvider(string a_location, SourceType sourceType, string a_languageSuffix) {
			m_location=a_location;
			m_sourceType=sourceType;
			m_languageSuffix=a_languageSuffix;
		}
		
		public Type DataType {
			get {
				return typeof(MelviNex.DataEntities.StringType);
			}
		}
		
		public IEnumerable<MelviNex.DataEntities.StringType> Get() {
			string location=string.Format("{0}_{1}.csv",m_location,m_languageSuffix);
			if(!Env.File.Exists(location))
				location=string.Format("{0}_{1}.csv",m_location,"en");
			// Rows are yielded one at a time, so the parser and its file stay open until
			// enumeration finishes or the enumerator is disposed.
			using(Core.Helpers.CSVParser reader=new Core.Helpers.CSVParser(location,m_sourceType)) {
				while(reader.NextRow()) {
					MelviNex.DataEntities.StringType stringType=new MelviNex.DataEntities.StringType();
					stringType.entityId=reader.ReadString();
					stringType.SetString(reader.ReadString());
					yield return stringType;
				}
			}
		}
	}
}
