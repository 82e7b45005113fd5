/*
 * Checks start-up, per-device sealing of saved data, and the CSV reader behind the string table,
 * each after Boot.Start loads the data set, the profile and the title scene.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core;
using Core.Data.Database.Providers;
using Core.Helpers;
using MelviNex.DataEntities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void TheGameLoadsItsDataSetChecksTheProfileAndOpensTheTitleScene()
		{
			Boot.Start();

			Assert.Equal("title", Application.loadedLevelName);
			Assert.True(Env.isDataConfigured);
			// The loaded data set holds two classes.
			Assert.Equal(2, Env.DataSet.GetSet<ClassType>().Count());
			Assert.NotNull(GameProperties.Instance.server);
			// The localised string table maps the key LEVEL to "Level".
			Assert.Equal("Level", Service.GetLocalisedString("LEVEL"));
			Assert.NotNull(Service.Data.GameState.Profile);
			// A fresh profile opens on class selection.
			Assert.Equal("ClassSelect", UIPanelManager.instance.CurrentPanel.name);
		}

		[Fact]
		public void SavedStateIsEncryptedForThisDeviceOnly()
		{
			Boot.Start();
			byte[] data = System.Text.Encoding.UTF8.GetBytes("{\"gold\":100}");

			byte[] sealedData = Data.EncryptForUserDevice(data);
			// The plain text does not appear in the sealed output past its first 16 bytes.
			Assert.NotEqual(data, sealedData.Skip(16).Take(data.Length).ToArray());
			Assert.Equal(data, Data.DecryptForUserDevice(sealedData));

			// After booting again without passing the device back, decrypting the earlier data
			// either throws, which leaves null, or yields other bytes.
			Boot.Start();
			byte[] onOtherDevice = null;
			try { onOtherDevice = Data.DecryptForUserDevice(sealedData); } catch (System.Security.Cryptography.CryptographicException) { }
			Assert.NotEqual(data, onOtherDevice);
		}

		[Fact]
		public void TheStringTableReadsQuotedCellsAndSkipsBlankLines()
		{
			Boot.Start();
			string folder = Path.Combine(Engine.Root, "StreamingAssets");
			Directory.CreateDirectory(folder);
			string file = Path.Combine(folder, "t.csv");
			// Rows end at \r\n or \n, and the blank line is skipped. B's second cell is quoted and
			// holds a comma, doubled quotes read as one, and a newline. Row C has no second cell.
			File.WriteAllText(file, "A,one\r\n\r\n\"B\",\"two, \"\"quoted\"\"\nlines\"\nC\n");

			var cells = new List<string>();
			using (var parser = new CSVParser(file, SourceType.File))
				while (parser.NextRow())
					cells.Add(parser.ReadString() + "=" + parser.ReadString());

			Assert.Equal(new[] { "A=one", "B=two, \"quoted\"\nlines", "C=" }, cells);
		}
	}
}
