/*
 * Enumerates three source kinds: web service, file and Android archive.
 */
namespace Core.Data.Database.Providers
{
	public enum SourceType
	{
		WebService, 
		File,
        AndroidArchive
	}
}
