/*
 * Reports a server's client version string and its data set checksum.
 */
namespace MelviNex.Services.Remoting.Results {
    public interface IServerStatus {
        string ClientVersion { get; }
        string DataSetChecksum { get; }  
    }
}
