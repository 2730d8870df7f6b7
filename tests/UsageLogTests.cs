/*
 * Tests the usage log without WPF. The first test fills an element buffer, moves its elements into
 * a log and round-trips the log through XmlSerializer. The second test checks that the manager
 * reports the user as not opted in after the preference setter runs with "0", even though it has
 * already read an opt-in file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using DorreVan.Common.Ceement.CeeWriter;
using Xunit;

namespace DorreVan.Tests
{
    /// <summary>The usage log writer (001), where it runs without WPF.</summary>
    public class UsageLogTests
    {
        [Fact]
        public void CeeLog_IsWrittenAndReadBackWithItsBufferedElements()
        {
            // Each addElement takes the current Seq and advances it. Starting at 41, the two
            // elements get 41 and 42, leaving Seq at 43.
            CeeElementBuffer buffer = new CeeElementBuffer { Seq = 41 };
            var first = buffer.addElement("PC Discovery", "Window");
            // The null type comes back as an empty string after deserialization, as checked below.
            buffer.addElement("Games", null);
            buffer.addElementAttribute(first, "action", "show");
            Assert.Equal(2, buffer.Count);
            Assert.Equal(43, buffer.Seq);

            CeeLog log = new CeeLog("advisor");
            log.addSessionAttribute("viewmode", "STANDARD");
            // getElements empties the buffer, so Count drops to 0.
            log.addElements(buffer.getElements());
            Assert.Equal(0, buffer.Count);

            XmlSerializer serializer = new XmlSerializer(typeof(CeeLog));
            StringWriter text = new StringWriter();
            serializer.Serialize(text, log);
            Assert.Contains("<payload", text.ToString());
            CeeLog read = (CeeLog)serializer.Deserialize(new StringReader(text.ToString()));

            Assert.Equal("advisor", read.SessionInfo.AppName);
            Assert.Equal("viewmode", read.SessionInfo.Attributes[0].Name);
            Assert.Equal(2, read.Elements.Length);
            Assert.Equal("PC Discovery", read.Elements[0].Name);
            Assert.Equal(41, read.Elements[0].Sequence);
            Assert.Equal("show", read.Elements[0].Attributes[0].Value);
            Assert.Equal("", read.Elements[1].Type);
            Assert.Equal(42, read.Elements[1].Sequence);
        }

        [Fact]
        public void CeeManager_ReadsTheOptInFileAgainAfterThePreferenceChanges()
        {
            // A GUID in "N" format gives each run its own folder under the temp path.
            string programFiles = Path.Combine(Path.GetTempPath(), "dv-cee-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("programfiles", programFiles);
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // Putting the test's bin folder first on PATH lets the preference executable be found
            // by name.
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            // On Unix-like systems the copied executable needs its execute bit set before it can
            // run.
            Process.Start("chmod", "+x \"" + Path.Combine(bin, "PreferenceExecutable.exe") + "\"").WaitForExit();

            string optIn = Path.Combine(programFiles, "MellaDor", "SDP", "ceement.ini");
            Directory.CreateDirectory(Path.GetDirectoryName(optIn));
            File.WriteAllText(optIn, "[Preferences]\nTrack=1\n");
            CeeManager.isUserOptedIn();   // read once and kept

            CeeManager.launchPrefSetter("0");
            // This passes only if the manager reads the file again, because the value it read
            // earlier was opted in.
            Assert.False(CeeManager.isUserOptedIn());
        }
    }
}
