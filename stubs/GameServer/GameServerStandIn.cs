// Stand-in for the game's server, on loopback only: the endpoints the game's remoting services call (profile, messaging,
// social), the profile downloads and the data-set zip. It keeps profiles, tokens, the uploaded public and private
// profiles, friends and mailboxes in memory (and in a JSON file when StoreFile is set). A reply is the result object
// itself as JSON; a failure is {"errorCode":"<error name>"}; profile/register answers gzip-compressed. Facebook
// sign-in is never available. Written from the game's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	public class GameServerStandIn
	{
		private const string MessagesNamespace = "MelviNex.GameState.Entities.Messages.";

		private readonly object sync = new object();
		private readonly Dictionary<Guid, ServerProfile> profiles = new Dictionary<Guid, ServerProfile>();
		private HttpListener listener;
		private Thread loop;
		private byte[] dataSetZip;
		private string dataChecksum;
		private string checksum;
		private bool checksumSet;

		/// <summary>
		/// Reported as dataSetVersion by profilestatus, loadprofile and saveprofile.
		/// </summary>
		public int DataSetVersion { get; set; } = 1;

		/// <summary>
		/// Reported as clientVersion; the Android build's version is "1.0-Android".
		/// </summary>
		public string ClientVersion { get; set; } = "1.0-Android";

		/// <summary>
		/// Reported as the data-set checksum; unless set, the checksum of the files in DataFolder (null, so not
		/// reported, when there is no folder). Set it to null to report none.
		/// </summary>
		public string DataSetChecksum
		{
			get { return checksumSet ? checksum : dataChecksum; }
			set
			{
				checksum = value;
				checksumSet = true;
			}
		}

		/// <summary>
		/// The data set that serverstatus offers as a zip; unless set, the first StreamingAssets/data found beside
		/// the program or above it, else in or above the current folder (the repo's). Read at Start.
		/// </summary>
		public string DataFolder { get; set; }

		/// <summary>
		/// Reported as isTrusted by profilestatus.
		/// </summary>
		public bool IsTrusted { get; set; }

		/// <summary>
		/// Mails one profile may hold before sendmail answers MailBoxIsFull; 0 for no limit.
		/// </summary>
		public int MailboxLimit { get; set; }

		/// <summary>
		/// Marketing offers for profilestatus, each a JSON object with its "__type".
		/// </summary>
		public List<string> Marketing { get; } = new List<string>();

		/// <summary>
		/// When set, profiles are read from this JSON file at Start and written to it after each change.
		/// </summary>
		public string StoreFile { get; set; }

		/// <summary>
		/// One line per request when set.
		/// </summary>
		public TextWriter Log { get; set; }

		/// <summary>
		/// The prefix it listens on, e.g. "http://127.0.0.1:5080/".
		/// </summary>
		public string Url { get; private set; }

		public IList<ServerProfile> Profiles
		{
			get { lock (sync) return profiles.Values.ToList(); }
		}

		public ServerProfile GetProfile(Guid profileId)
		{
			lock (sync)
			{
				ServerProfile profile;
				return profiles.TryGetValue(profileId, out profile) ? profile : null;
			}
		}

		/// <summary>
		/// A prefix on a loopback port that is free now.
		/// </summary>
		public static string FreeLoopbackPrefix()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return "http://127.0.0.1:" + port + "/";
		}

		public void Start(string prefix)
		{
			var uri = new Uri(prefix);
			if (!uri.IsLoopback)
			{
				throw new ArgumentException("The server stand-in listens on loopback only: " + prefix);
			}
			Url = prefix.EndsWith("/") ? prefix : prefix + "/";
			LoadDataSet();
			LoadStore();
			listener = new HttpListener();
			listener.Prefixes.Add(Url);
			listener.Start();
			loop = new Thread(Listen) { IsBackground = true, Name = "GameServerStandIn" };
			loop.Start();
		}

		public void Stop()
		{
			if (listener != null)
			{
				listener.Close();
				listener = null;
			}
		}

		/// <summary>
		/// Makes the two profiles friends: each gets an AddFriendMessage with the other's public profile at its
		/// next status check, and refreshfriends lists the other.
		/// </summary>
		public void MakeFriends(Guid profileId, Guid friendProfileId)
		{
			lock (sync)
			{
				ServerProfile a = profiles[profileId];
				ServerProfile b = profiles[friendProfileId];
				foreach (var pair in new[] { Tuple.Create(a, b), Tuple.Create(b, a) })
				{
					if (!pair.Item1.Friends.Contains(pair.Item2.ProfileId))
					{
						pair.Item1.Friends.Add(pair.Item2.ProfileId);
					}
					var message = Message("AddFriendMessage");
					message["isNewAccount"] = false;
					message["friendProfile"] = FriendData(pair.Item2);
					pair.Item1.Messages.Add(message.ToJsonString());
				}
				SaveStore();
			}
		}

		/// <summary>
		/// Queues a GiftMessage for the profile's next status check.
		/// </summary>
		public void SendGift(Guid profileId, int gold, int classCredits)
		{
			lock (sync)
			{
				var message = Message("GiftMessage");
				message["classCredits"] = classCredits;
				message["gold"] = gold;
				profiles[profileId].Messages.Add(message.ToJsonString());
				SaveStore();
			}
		}

		private void Listen()
		{
			HttpListener current = listener;
			while (current != null && current.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = current.GetContext();
				}
				catch (Exception)
				{
					break;
				}
				Task.Run(() => Serve(context));
			}
		}

		private void Serve(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath.Trim('/');
			string outcome;
			try
			{
				byte[] body;
				using (var buffer = new MemoryStream())
				{
					context.Request.InputStream.CopyTo(buffer);
					body = buffer.ToArray();
				}
				var form = Form.Read(context.Request.ContentType, body);
				lock (sync)
				{
					outcome = Route(path, form, context.Response);
				}
			}
			catch (Exception e)
			{
				outcome = "400 " + e.Message;
				Send(context.Response, 400, "text/plain", Encoding.UTF8.GetBytes(e.Message));
			}
			string line = context.Request.HttpMethod + " " + path + " -> " + outcome;
			if (Log != null)
			{
				lock (Log)
				{
					Log.WriteLine(line);
				}
			}
		}

		private string Route(string path, Form form, HttpListenerResponse response)
		{
			switch (path.ToLowerInvariant())
			{
				case "profile/register":
					return Register(form, response);
				case "profile/registerfacebook":
				case "profile/restorefacebook":
				case "profile/linkfacebook":
					return Json(response, Error("InvalidFacebookToken"));
				case "profile/profilestatus":
					return ProfileStatus(form, response);
				case "profile/saveprofile":
					return SaveProfile(form, response);
				case "profile/loadprofile":
					return LoadProfile(form, response);
				case "profile/serverstatus":
					return ServerStatus(response);
				case "messaging/sendmail":
					return SendMail(form, response);
				case "messaging/fetchmail":
					return FetchMail(form, response);
				case "social/refreshfriends":
					return RefreshFriends(form, response);
				case "dataset.zip":
					if (dataSetZip == null)
					{
						return Send(response, 404, "text/plain", new byte[0]);
					}
					return Send(response, 200, "application/zip", dataSetZip);
			}
			if (path.StartsWith("profiles/private/", StringComparison.OrdinalIgnoreCase))
			{
				Guid token;
				Guid.TryParse(path.Substring("profiles/private/".Length), out token);
				var owner = profiles.Values.FirstOrDefault(p => p.PrivateToken == token && p.PrivateProfile != null);
				if (owner == null)
				{
					return Send(response, 404, "text/plain", new byte[0]);
				}
				owner.PrivateDownloads++;
				SaveStore();
				return Send(response, 200, "application/octet-stream", owner.PrivateProfile);
			}
			if (path.StartsWith("profiles/", StringComparison.OrdinalIgnoreCase))
			{
				Guid token;
				Guid.TryParse(path.Substring("profiles/".Length), out token);
				var owner = profiles.Values.FirstOrDefault(p => p.PublicToken == token && p.PublicProfile != null);
				if (owner == null)
				{
					return Send(response, 404, "text/plain", new byte[0]);
				}
				return Send(response, 200, "application/octet-stream", owner.PublicProfile);
			}
			return Send(response, 404, "text/plain", new byte[0]);
		}

		private string Register(Form form, HttpListenerResponse response)
		{
			var profile = new ServerProfile
			{
				ProfileId = Guid.NewGuid(),
				PrivateToken = Guid.NewGuid(),
				PublicToken = Guid.NewGuid(),
				DataSetVersion = form.Int("dataSetVersion")
			};
			profiles[profile.ProfileId] = profile;
			SaveStore();
			var result = new JsonObject
			{
				["PrivateToken"] = profile.PrivateToken,
				["PublicToken"] = profile.PublicToken,
				["ProfileId"] = profile.ProfileId,
				["ServerProfileAvailable"] = false,
				["friends"] = new JsonArray(),
				["FacebookId"] = null,
				["FirstName"] = null,
				["LastName"] = null
			};
			using (var zipped = new MemoryStream())
			{
				using (var gzip = new GZipStream(zipped, CompressionLevel.Optimal))
				{
					byte[] json = Encoding.UTF8.GetBytes(result.ToJsonString());
					gzip.Write(json, 0, json.Length);
				}
				Send(response, 200, "application/octet-stream", zipped.ToArray());
			}
			return "registered " + profile.ProfileId;
		}

		private string ProfileStatus(Form form, HttpListenerResponse response)
		{
			var profile = Authorise(form, "profileId", "privateToken");
			if (profile == null)
			{
				return Json(response, Error("InvalidAccountToken"));
			}
			var result = new JsonObject
			{
				["dataSetVersion"] = DataSetVersion,
				["clientVersion"] = ClientVersion,
				["dataSetChecksum"] = DataSetChecksum,
				["serverTimeUTC"] = Time(DateTime.UtcNow),
				["mail"] = TakeMail(profile),
				["messages"] = new JsonArray(profile.Messages.Select(m => JsonNode.Parse(m)).ToArray()),
				["marketing"] = new JsonArray(Marketing.Select(m => JsonNode.Parse(m)).ToArray()),
				["isLinked"] = false,
				["isTrusted"] = IsTrusted
			};
			if (profile.LastSaveUtc.HasValue)
			{
				result["lastProfileSave"] = Time(profile.LastSaveUtc.Value);
			}
			profile.Messages.Clear();
			SaveStore();
			return Json(response, result);
		}

		private string SaveProfile(Form form, HttpListenerResponse response)
		{
			var profile = Authorise(form, "profileId", "privateToken");
			if (profile == null)
			{
				return Json(response, Error("InvalidAccountToken"));
			}
			profile.PublicProfile = form.Bytes("publicProfile");
			profile.PrivateProfile = form.Bytes("privateProfile");
			profile.DataSetVersion = form.Int("dataSetVersion");
			profile.LastSaveUtc = DateTime.UtcNow;
			profile.SaveCount++;
			SaveStore();
			return Json(response, new JsonObject
			{
				["DataSetVersion"] = DataSetVersion,
				["DataSetChecksum"] = DataSetChecksum,
				["ClientVersion"] = ClientVersion,
				["ProfileSaveUTC"] = Time(profile.LastSaveUtc.Value)
			});
		}

		private string LoadProfile(Form form, HttpListenerResponse response)
		{
			var profile = Authorise(form, "profileId", "privateToken");
			if (profile == null)
			{
				return Json(response, Error("InvalidAccountToken"));
			}
			if (profile.PrivateProfile == null)
			{
				return Json(response, Error("NoSavedProfile"));
			}
			return Json(response, new JsonObject
			{
				["dataSetVersion"] = DataSetVersion,
				["profileId"] = profile.ProfileId,
				["privateToken"] = profile.PrivateToken,
				["publicToken"] = profile.PublicToken,
				["privateProfileUrl"] = Url + "profiles/private/" + profile.PrivateToken,
				["publicProfileUrl"] = Url + "profiles/" + profile.PublicToken,
				["profileSaveAt"] = Time(profile.LastSaveUtc.Value)
			});
		}

		private string ServerStatus(HttpListenerResponse response)
		{
			return Json(response, new JsonObject
			{
				["DataSetChecksum"] = DataSetChecksum,
				["ServerTimeUTC"] = Time(DateTime.UtcNow),
				["DataSetUrl"] = dataSetZip == null ? null : Url + "dataset.zip"
			});
		}

		private string SendMail(Form form, HttpListenerResponse response)
		{
			var from = Authorise(form, "fromProfileId", "fromPrivateToken");
			if (from == null)
			{
				return Json(response, Error("InvalidAccountToken"));
			}
			ServerProfile to;
			if (!profiles.TryGetValue(form.Guid("toProfileId"), out to) || to.PublicToken != form.Guid("toPublicToken"))
			{
				return Json(response, Error("RecipientDoesNotExist"));
			}
			if (MailboxLimit > 0 && to.Mail.Count >= MailboxLimit)
			{
				return Json(response, Error("MailBoxIsFull"));
			}
			string attachment = Unzip(form.Bytes("itemAttachmentData"));
			JsonNode.Parse(attachment);
			to.Mail.Add(new ServerMail { FromProfileId = from.ProfileId, SendTicksUTC = DateTime.UtcNow.Ticks, Attachment = attachment });
			SaveStore();
			return Json(response, new JsonObject());
		}

		private string FetchMail(Form form, HttpListenerResponse response)
		{
			var profile = Authorise(form, "profileId", "privateToken");
			if (profile == null)
			{
				return Json(response, Error("InvalidAccountToken"));
			}
			var result = new JsonObject { ["mail"] = TakeMail(profile) };
			SaveStore();
			return Json(response, result);
		}

		private string RefreshFriends(Form form, HttpListenerResponse response)
		{
			var profile = Authorise(form, "profileId", "privateToken");
			if (profile == null)
			{
				return Json(response, Error("InvalidAccountToken"));
			}
			var friends = new JsonArray(profile.Friends.Where(profiles.ContainsKey).Select(id => FriendData(profiles[id])).ToArray());
			return Json(response, new JsonObject { ["friends"] = friends });
		}

		/// <summary>
		/// The profile whose id and private token the form names, or null.
		/// </summary>
		private ServerProfile Authorise(Form form, string idKey, string tokenKey)
		{
			ServerProfile profile;
			if (profiles.TryGetValue(form.Guid(idKey), out profile) && profile.PrivateToken == form.Guid(tokenKey) && profile.PrivateToken != Guid.Empty)
			{
				return profile;
			}
			return null;
		}

		/// <summary>
		/// The waiting mail as mailboxes, one per sender, and the mailbox emptied.
		/// </summary>
		private static JsonArray TakeMail(ServerProfile profile)
		{
			var inbox = new JsonArray();
			foreach (var group in profile.Mail.GroupBy(m => m.FromProfileId))
			{
				var mail = new JsonArray();
				foreach (var m in group)
				{
					mail.Add(new JsonObject
					{
						["fromProfileId"] = m.FromProfileId,
						["attachment"] = JsonNode.Parse(m.Attachment),
						["isNew"] = true,
						["sendTicksUTC"] = m.SendTicksUTC
					});
				}
				inbox.Add(new JsonObject { ["friendProfileId"] = group.Key, ["mail"] = mail });
			}
			profile.Mail.Clear();
			return inbox;
		}

		/// <summary>
		/// The profile's public profile as uploaded, or its ids alone before its first save.
		/// </summary>
		private JsonNode FriendData(ServerProfile profile)
		{
			if (profile.PublicProfile != null)
			{
				return JsonNode.Parse(Unzip(profile.PublicProfile));
			}
			return new JsonObject
			{
				["characters"] = new JsonArray(),
				["profileId"] = profile.ProfileId,
				["publicToken"] = profile.PublicToken,
				["dataSetVersion"] = profile.DataSetVersion
			};
		}

		private static JsonObject Message(string type)
		{
			return new JsonObject
			{
				["__type"] = MessagesNamespace + type,
				["Id"] = Guid.NewGuid(),
				["SendTicksUTCTicks"] = DateTime.UtcNow.Ticks
			};
		}

		private static JsonObject Error(string name)
		{
			return new JsonObject { ["errorCode"] = name };
		}

		private static string Time(DateTime utc)
		{
			return DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToString("o");
		}

		private static string Json(HttpListenerResponse response, JsonObject result)
		{
			Send(response, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(result.ToJsonString()));
			JsonNode error;
			return result.TryGetPropertyValue("errorCode", out error) ? error.ToString() : "ok";
		}

		private static string Send(HttpListenerResponse response, int status, string contentType, byte[] body)
		{
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.OutputStream.Close();
			return status == 200 ? body.Length + " bytes" : status.ToString();
		}

		private static string Unzip(byte[] data)
		{
			using (var gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
			using (var reader = new StreamReader(gzip, Encoding.UTF8))
			{
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// Zips the data folder (entries named by their path inside it) and takes the SHA-1 of its files' names
		/// and contents as its checksum.
		/// </summary>
		private void LoadDataSet()
		{
			string folder = DataFolder ?? FindDataFolder();
			dataSetZip = null;
			dataChecksum = null;
			if (folder == null || !Directory.Exists(folder))
			{
				return;
			}
			var files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
				.Select(f => Path.GetRelativePath(folder, f).Replace('\\', '/'))
				.OrderBy(f => f, StringComparer.Ordinal).ToList();
			using (var sha = SHA1.Create())
			using (var zipped = new MemoryStream())
			{
				using (var zip = new ZipArchive(zipped, ZipArchiveMode.Create, true))
				{
					foreach (string name in files)
					{
						byte[] content = File.ReadAllBytes(Path.Combine(folder, name));
						byte[] nameBytes = Encoding.UTF8.GetBytes(name + "\n");
						sha.TransformBlock(nameBytes, 0, nameBytes.Length, null, 0);
						sha.TransformBlock(content, 0, content.Length, null, 0);
						using (var entry = zip.CreateEntry(name).Open())
						{
							entry.Write(content, 0, content.Length);
						}
					}
				}
				sha.TransformFinalBlock(new byte[0], 0, 0);
				dataSetZip = zipped.ToArray();
				dataChecksum = Convert.ToHexString(sha.Hash).ToLowerInvariant();
			}
		}

		private static string FindDataFolder()
		{
			foreach (string start in new[] { AppContext.BaseDirectory, Environment.CurrentDirectory })
			{
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					string candidate = Path.Combine(dir.FullName, "StreamingAssets", "data");
					if (Directory.Exists(candidate))
					{
						return candidate;
					}
				}
			}
			return null;
		}

		private void LoadStore()
		{
			if (string.IsNullOrEmpty(StoreFile) || !File.Exists(StoreFile))
			{
				return;
			}
			lock (sync)
			{
				foreach (var profile in JsonSerializer.Deserialize<List<ServerProfile>>(File.ReadAllText(StoreFile)))
				{
					profiles[profile.ProfileId] = profile;
				}
			}
		}

		private void SaveStore()
		{
			if (!string.IsNullOrEmpty(StoreFile))
			{
				File.WriteAllText(StoreFile, JsonSerializer.Serialize(profiles.Values.ToList()));
			}
		}
	}
}
