/*
 * Tests the shared libraries in-process: the action manager and its handlers, the universal
 * launcher, the conditions processor, the registry wrapper, the warranty page parser, class
 * actions, action bundle serialization and pillar content. Each instance gets its own temp folder
 * and its own key under HKEY_CURRENT_USER, and Dispose removes both. Some launches return before
 * the child finishes, so WaitFor polls for the file the child creates. The condition tests build
 * feed XML with Condition and Evaluate before handing it to ConditionsProcessor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using AES_MHT_Parser;
using DorreVan.Common.ActionHandler;
using DorreVan.Common.Content;
using DorreVan.Common.Interfaces;
using DorreVan.Common.Utility;
using DorreVan.Common.VersionManager;
using IXVEVO.DALRITO.DorreVan.Utility;
using Microsoft.Win32;
using nsRegistry;
using Xunit;

namespace DorreVan.Tests
{
    /// <summary>The common libraries: 002 actions, 003 conditions and registry, 015 launcher, 017 class actions.</summary>
    public class FoundationTests : IDisposable
    {
        readonly string work = Path.Combine(Path.GetTempPath(), "dv-found-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Unique per instance, so tests running side by side write to separate registry keys.
        /// </summary>
        readonly string testKey = @"Software\DorreVanTests\" + Guid.NewGuid().ToString("N");

        public FoundationTests() { Directory.CreateDirectory(work); }

        public void Dispose()
        {
            Directory.Delete(work, true);
            // Passing false means no exception is raised if a test never created the key.
            Registry.CurrentUser.DeleteSubKeyTree(testKey, false);
        }

        static void WaitFor(string file)
        {
            // Polls every 50 ms for up to 100 tries, about five seconds, then asserts with the
            // path as the failure message.
            for (int i = 0; i < 100 && !File.Exists(file); i++) Thread.Sleep(50);
            Assert.True(File.Exists(file), file);
        }

        [Fact]
        public void ExeAction_RunsCommandLinesAndProgramArguments()
        {
            // Both inputs are tried, a single command-line string and a parameter array from
            // CreateParamArray; each check polls for the file rather than assume the command has
            // finished.
            IActionHandler exe = ActionManager.GetActionHandler("exe");
            string fromCommandLine = Path.Combine(work, "line");
            exe.Execute("touch " + fromCommandLine);
            WaitFor(fromCommandLine);

            string fromArray = Path.Combine(work, "array");
            exe.Execute(ActionManager.CreateParamArray("touch", fromArray));
            WaitFor(fromArray);

            // The exit code 3 from sh is read from UniversalLauncher.ExitCode right after this
            // call returns.
            UniversalLauncher.Instance.Launch(new List<string> { "sh", "-c \"exit 3\"" }, true, -1);
            Assert.Equal(3, UniversalLauncher.ExitCode);
        }

        [Fact]
        public void ExeAction_ReportsAMissingProgram()
        {
            // A missing program is expected to throw HPApplicationException and to leave the
            // launch-failed code and the program's name in the launcher's static exit fields.
            HPApplicationException ex = Assert.Throws<HPApplicationException>(() =>
                ActionManager.GetActionHandler("exe").Execute(new[] { Path.Combine(work, "no-such-program"), "/s" }));
            Assert.Equal(Constants.LaunchFailedExitCode, UniversalLauncher.ExitCode);
            Assert.Contains("no-such-program", UniversalLauncher.ExitInfo);
            // A null command is expected to be rejected with ArgumentNullException and still
            // record exit code 8002.
            Assert.Throws<ArgumentNullException>(() => UniversalLauncher.Instance.Launch(null));
            Assert.Equal(8002, UniversalLauncher.ExitCode);
        }

        [Fact]
        public void UniversalLauncher_StartsAnUnquotedPathWithSpacesAndWaitsNoMoreAfterAFailedWait()
        {
            // a program action of the experience centre: one command line, as ActionButton launches it
            string tool = Path.Combine(work, "Program Files", "Tool", "tool");
            // The path holds a space and is passed unquoted inside one string; the script touches
            // its second argument, so made appears only if the program path was split off whole
            // and /S and the file came through as arguments.
            Directory.CreateDirectory(Path.GetDirectoryName(tool));
            File.WriteAllText(tool, "#!/bin/sh\ntouch \"$2\"\n");
            Process.Start("chmod", "+x \"" + tool + "\"").WaitForExit();
            string made = Path.Combine(work, "made");
            UniversalLauncher.Instance.Launch(tool + " /S " + made);
            WaitFor(made);

            // Launching a program that does not exist in work, with waiting asked for, is expected
            // to throw InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() =>
                UniversalLauncher.Instance.Launch(new[] { Path.Combine(work, "HPWUCli.exe"), "/popup" }, true, -1));
            // After that failed wait, a two-second sleep must return in under 1.5 s, which shows
            // that this launch does not wait for the child.
            Stopwatch watch = Stopwatch.StartNew();
            UniversalLauncher.Instance.Launch("sleep 2");
            Assert.True(watch.ElapsedMilliseconds < 1500, watch.ElapsedMilliseconds + " ms");
        }

        /// <summary>
        /// Sleeps 300 ms before setting Ran, so a callback that fired before Execute finished would
        /// see false; volatile makes the worker thread's write visible to the callback's thread.
        /// </summary>
        class SlowAction : ActionHandlerBase
        {
            public volatile bool Ran;
            public override void Execute(object parameter) { Thread.Sleep(300); Ran = true; }
            public override string ActionType { get { return "slow"; } }
        }

        [Fact]
        public void ActionHandler_AnswersAnAsynchronousActionOnceItHasRun()
        {
            SlowAction action = new SlowAction();
            bool ranFirst = false;
            ManualResetEvent answered = new ManualResetEvent(false);
            ((IActionHandler)action).ExecuteAsync("go", done => { ranFirst = action.Ran; answered.Set(); });
            // Waits up to five seconds for the callback, then checks that it had already seen Ran
            // set.
            Assert.True(answered.WaitOne(5000));
            Assert.True(ranFirst);
        }

        [Fact]
        public void ActionManager_ThrowsForAnUnknownActionType()
        {
            // An unknown type is expected to throw ActionHandlerNotRegistered, and a second
            // registration under the same name is expected to throw
            // ActionHandlerRegistrationFailed.
            Assert.Throws<ActionHandlerNotRegistered>(() => ActionManager.GetActionHandler("no-such-action"));
            ActionManager.RegisterActionHandler("test-url", new CUrlActionHandler());
            Assert.Throws<ActionHandlerRegistrationFailed>(() => ActionManager.RegisterActionHandler("test-url", new CUrlActionHandler()));
        }

        const string Swc = "http://components.vendor.example/feeds/ww/ns/SWComponent.htm";

        /// <summary>
        /// Wraps each string parameter in an anyType element typed xs:string inside ConditionParam;
        /// the name and result go into attributes without escaping. Example:
        /// Condition("RegKeyExist", "True", key) gives one Condition element with a single anyType
        /// holding key.
        /// </summary>
        static string Condition(string name, string result, params string[] stringParams)
        {
            string xml = "<hpswc:Condition Name=\"" + name + "\" Result=\"" + result + "\"><hpswc:ConditionParam>";
            foreach (string p in stringParams)
                xml += "<hpswc:anyType xmlns:xs=\"" + Swc + "\" xsi:type=\"xs:string\">" + p + "</hpswc:anyType>";
            return xml + "</hpswc:ConditionParam></hpswc:Condition>";
        }

        static bool Evaluate(string expression, string classConditions = "")
        {
            // Puts the expression inside Conditions and any class conditions in a sibling
            // ClassConditions element, declares the hpswc and xsi prefixes the fragments use, and
            // evaluates the result as an HPEC feed.
            string xml = "<Feed xmlns:hpswc=\"" + Swc + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><hpswc:Conditions>"
                + expression + "</hpswc:Conditions><ClassConditions>" + classConditions + "</ClassConditions></Feed>";
            return new ConditionsProcessor().Evaluate(xml, ConditionsProcessor.ConditionsTypeEnum.HPEC);
        }

        [Fact]
        public void ConditionsProcessor_EvaluatesAFeedsConditions()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(testKey))
                key.SetValue("Flavour", "mint");
            // The registry conditions take a full path that starts with the hive name.
            string fullKey = @"HKEY_CURRENT_USER\" + testKey;

            Assert.True(Evaluate(Condition("RegKeyExist", "True", fullKey)));
            Assert.False(Evaluate(Condition("RegKeyExist", "True", fullKey + @"\missing")));
            // And holds only when both parts hold: Flavour exists and holds mint, while lemon
            // fails the data check.
            Assert.True(Evaluate("<hpswc:And>" + Condition("RegNameExist", "True", fullKey, "Flavour")
                + Condition("RegDataExist", "True", fullKey, "Flavour", "mint") + "</hpswc:And>"));
            Assert.False(Evaluate("<hpswc:And>" + Condition("RegNameExist", "True", fullKey, "Flavour")
                + Condition("RegDataExist", "True", fullKey, "Flavour", "lemon") + "</hpswc:And>"));
            // Colour does not exist, so the first condition is false; the key does exist, so the
            // condition expecting False is false too; the Or is false, and Invert turns it true.
            Assert.True(Evaluate("<hpswc:Or Invert=\"yes\">" + Condition("RegNameExist", "True", fullKey, "Colour")
                + Condition("RegKeyExist", "False", fullKey) + "</hpswc:Or>"));

            // a condition the feed defines itself, without an assembly file: its class is found by name
            string present = Path.Combine(work, "present.txt");
            File.WriteAllText(present, "x");
            // The ClassCondition names the static method System.IO.File.Exists with the file path
            // as its parameter, and the Condition refers to it through the ConditionKey Present.
            string ownCondition = "<ClassCondition ConditionKey=\"Present\"><hpswc:ConditionParam><hpswc:anyType xmlns:xs=\"" + Swc
                + "\" xsi:type=\"xs:string\">" + present + "</hpswc:anyType></hpswc:ConditionParam>"
                + "<ClassName>System.IO.File</ClassName><MethodName>Exists</MethodName><IsStaticMethod>true</IsStaticMethod></ClassCondition>";
            Assert.True(Evaluate("<hpswc:Condition Name=\"Present\" Result=\"True\" />", ownCondition));
            // MSWC statements join their conditions with And: none at all holds
            Assert.True(new ConditionsProcessor().Evaluate("<conditions />", ConditionsProcessor.ConditionsTypeEnum.MSWC));
        }

        [Fact]
        public void ClsRegistry_CreatesSetsAndReadsKeysByFullPath()
        {
            IRegistry registry = new ClsRegistry();
            string parent = @"HKEY_CURRENT_USER\" + testKey;
            // The parent key is created first, directly through Registry, and closed at once.
            Registry.CurrentUser.CreateSubKey(testKey).Close();

            RegistryKey created = registry.MetCreateSubKey(parent, "Warranty");
            Assert.True(registry.MetSetValue("EndDate", "2027-01-31", created));
            Assert.True(registry.MetCloseKey(created));

            Assert.True(registry.MetKeyExists(parent + @"\Warranty"));
            Assert.False(registry.MetKeyExists(parent + @"\Nothing"));
            RegistryKey opened = registry.MetOpenKey(parent + @"\Warranty");
            Assert.Equal("2027-01-31", registry.MetGetValue("EndDate", opened));
            // The key's values come back as a DataTable with RegKey and RegValue columns, one row
            // per value.
            System.Data.DataTable values = registry.MetGetKeyNameValues(opened);
            Assert.Equal("EndDate", values.Rows[0]["RegKey"]);
            Assert.Equal("2027-01-31", values.Rows[0]["RegValue"]);
            // Closing null is expected to report false rather than throw.
            Assert.False(registry.MetCloseKey(null));
        }

        [Fact]
        public void AesParser_ReadsEachLookupOfOneParser()
        {
            // Selects the single row whose Key equals key and returns its Value; Single fails the
            // test if that key is absent or appears twice.
            Func<DataTable, string, object> value = (table, key) => table.Select("Key = '" + key + "'").Single()["Value"];
            ClsAES_MHT_Parser parser = new ClsAES_MHT_Parser();
            string page = Path.Combine(work, "aes.mht");
            // The layout is the lookup name on one line, then a blank line, then the value in a TD
            // cell.
            File.WriteAllLines(page, new[] { "End Date", "", "<TD>2027-01-31</TD>" });
            Assert.Equal("2027-01-31", value(parser.metReadHTML(page), "End Date"));

            // the next lookup's deliverables run over two lines, broken with an upper-case tag
            File.WriteAllLines(page, new[] { "End Date", "", "<TD>2028-06-30</TD>", "Deliverables", "", "<TD>Next business day <BR>=", " onsite</TD>" });
            // The same parser instance reads a new page, and End Date must now come from that
            // page.
            DataTable second = parser.metReadHTML(page);
            Assert.Equal("2028-06-30", value(second, "End Date"));
            // The BR tag, the trailing = break and the line that starts with a space are expected
            // to join into one phrase separated by single spaces.
            Assert.Equal("Next business day onsite", value(second, "Deliverables"));
        }

        /// <summary>
        /// Public and static, so ClassAction can reach Echo and Hello by class and method name in
        /// this assembly.
        /// </summary>
        public static string Echo(string text) { return "echo:" + text; }

        public static string Hello() { return "hello"; }

        [Fact]
        public void ClassAction_RunsAStaticMethodWithExpandedParameters()
        {
            // A process-wide variable; %DV_TEST_FLAVOUR% in the parameter is expected to be
            // replaced by mint before Echo receives it.
            Environment.SetEnvironmentVariable("DV_TEST_FLAVOUR", "mint");
            ClassAction action = new ClassAction
            {
                AssemblyFileName = typeof(FoundationTests).Assembly.Location,
                ClassName = typeof(FoundationTests).FullName,
                MethodName = "Echo",
                IsStaticMethod = true,
                ActionParam = new object[] { "%DV_TEST_FLAVOUR% tea" }
            };
            Assert.Equal("echo:mint tea", action.Execute());

            // an action configured without a parameter list runs a method that takes none
            ClassAction hello = new ClassAction
            {
                AssemblyFileName = typeof(FoundationTests).Assembly.Location,
                ClassName = typeof(FoundationTests).FullName,
                MethodName = "Hello",
                IsStaticMethod = true
            };
            Assert.Equal("hello", hello.Execute());
        }
   
        /// <summary>
        /// One serialized ActionBundle holding a title, an action type and a single string
        /// parameter.
        /// </summary>
        static string Bundle(string title, string type, string param)
        {
            return "<ActionBundle><title>" + title + "</title><actionType>" + type + "</actionType>"
                + "<actionParamType>System.String</actionParamType><actionParam><string>" + param + "</string></actionParam></ActionBundle>";
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ActionBundle_ReadsEachBundleOfAListWithEitherReader(bool strict)
        {
            // Reaches the library's Settings.Default by reflection and sets SupressExceptions for
            // this run; the finally block sets it back to true.
            object settings = typeof(ActionBundle).Assembly.GetType("DorreVan.Common.Content.Properties.Settings").GetProperty("Default").GetValue(null);
            settings.GetType().GetProperty("SupressExceptions").SetValue(settings, strict);
            try
            {
                string xml = "<ArrayOfActionBundle>" + Bundle("Open the guide", "url", "http://guide.example/")
                    + Bundle("Run the tool", "exe", "tool.exe") + "</ArrayOfActionBundle>";
                // An XmlSerializer for List<ActionBundle> expects the root element
                // ArrayOfActionBundle.
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<ActionBundle>));
                var bundles = (List<ActionBundle>)serializer.Deserialize(new StringReader(xml));

                Assert.Equal(2, bundles.Count);
                Assert.Equal("Open the guide", bundles[0].Title);
                Assert.Equal("url", bundles[0].Action.ActionType);
                // Param comes back as a string array even though the XML held a single string.
                Assert.Equal(new[] { "http://guide.example/" }, (string[])bundles[0].Param);
                Assert.Equal("Run the tool", bundles[1].Title);
                Assert.Equal("exe", bundles[1].Action.ActionType);

                // written out as read, and read again
                StringWriter written = new StringWriter();
                // Writing the list out and reading it again checks that each bundle's parameters
                // survive the round trip.
                serializer.Serialize(written, bundles);
                var again = (List<ActionBundle>)serializer.Deserialize(new StringReader(written.ToString()));
                Assert.Equal(new[] { "http://guide.example/" }, (string[])again[0].Param);
                Assert.Equal(new[] { "tool.exe" }, (string[])again[1].Param);
            }
            finally
            {
                settings.GetType().GetProperty("SupressExceptions").SetValue(settings, true);
            }
        }
   
        static string RepoFolder(string relative)
        {
            // Walks up from the test assembly's folder and returns the first existing match with a
            // trailing separator, so callers can append file names directly.
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, relative))) return Path.Combine(dir.FullName, relative) + Path.DirectorySeparatorChar;
            throw new DirectoryNotFoundException(relative);
        }

        [Fact]
        public void PillarContent_AnswersDottedKeysFromThePillarsFile()
        {
            // Keys are dotted paths into the pillar file; a key that is also the prefix of a
            // longer key keeps its own value, and an unknown key gives an empty string.
            IPillarContent alerts = new PillarContent(RepoFolder("DorreVan.PCAlerts/Pillars/PCAlerts"));
            Assert.Equal("Alerts", alerts.GetNodeValue("Pillar.Title"));
            Assert.Equal("You have no alerts.", alerts.GetNodeValue("Messages.NoAlerts"));
            Assert.Equal("You have no offers.", alerts.GetNodeValue("Messages.NoAlerts.Offers"));
            Assert.Equal(string.Empty, alerts.GetNodeValue("Messages.NoSuchKey"));
            // PillarRoot followed by the relative image source must name an existing file.
            Assert.True(File.Exists(alerts.PillarRoot + alerts.GetNodeValue("Pillar.Icon.Image.Source")));

            // After SetPillarContentObject, PillarContent.Current is expected to answer from the
            // same content.
            Utilities.SetPillarContentObject(alerts);
            Assert.Equal("Delete the alert \"{0}\"?", PillarContent.Current.GetNodeValue("Delete.Confirmation.Message"));
        }
    }
}
