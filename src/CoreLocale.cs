/*
 * Maps Unity's reported system language to a two-letter code for French, Italian, German or
 * Spanish, and to "en" for any other language.
 */
using UnityEngine;

using Core;

public class CoreLocale : ILocale {
	
	#region ILocale implementation
	public string Language {
		get {
			string lang = string.Empty;
				
			switch (Application.systemLanguage) {
				case SystemLanguage.French:
					lang += "fr";
					break;
				case SystemLanguage.Italian:
					lang += "it";
					break;
				case SystemLanguage.German:
					lang += "de";
					break;
				case SystemLanguage.Spanish:
					lang += "es";
					break;
				// Example: SystemLanguage.Japanese falls through to here and yields "en".
				default:
					lang += "en";
					break;
			}
			
			return lang;
		}
	}
	#endregion
}
