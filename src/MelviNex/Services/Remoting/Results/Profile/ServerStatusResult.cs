/*
 * Carries a server status reply: dataset checksum, server UTC time and dataset location.
 */
using MelviNex;
using System;
using Core.Remoting;
using Core.Services;

namespace MelviNex.Services.Remoting.Results.Profile
{
	public class ServerStatusResult : BaseResult
	{
		public string DataSetChecksum;
		
		public DateTime ServerTimeUTC;
		
		public string DataSetUrl;
	}
}
