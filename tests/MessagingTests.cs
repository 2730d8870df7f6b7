/*
 * Tests parts of the message store without a running server: the SQL text MessageUtil builds, how
 * EventDispatcher routes a stored-message event to client sessions by their filters, and how
 * HPSUWrapper turns an updates file into messages. The wrapper test passes in RecordingServer,
 * which keeps stored messages in a list and does nothing on its other calls. It points the wrapper
 * at a temporary folder through the registry, then checks what reached the store and the
 * SuppressNotify value left after start and after stop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DorreVan.Common.Messaging.Clients;
using DorreVan.Common.Messaging.Interface;
using DorreVan.Common.Messaging.Messages;
using DorreVan.Common.Messaging.Server;
using Microsoft.Win32;
using Xunit;

namespace DorreVan.Tests
{
    /// <summary>The message store: filters, statements, event dispatch and the software update wrapper.</summary>
    public class MessagingTests
    {
        [Fact]
        public void MessageUtil_BuildsStatementsWithOneParameterPerProperty()
        {
            // The test compares whole strings, so this column order must match MessageUtil's: 18
            // columns, and 18 placeholders below.
            const string columns = "Id, AppID, AppMsgID, Title, Description, DescriptionDisplayType, ActionType, ActionParameterList, "
                + "Severity, State, BatchUpdateble, Alert, ReceivedOn, ExpiresOn, ElevateSvrOn, NextAlertTime, RemaingAlerts, AlertFrequency";
            Assert.Equal("INSERT INTO ToDoMessages (" + columns + ") VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                MessageUtil.GetMessageInsertStmt(Enum_Store.eActive));
            // Builds the expected update from the same list: drop Id, turn each comma into =?,
            // then end with =? WHERE Id=?. Example: "Title, Severity" becomes "Title=?, Severity=?
            // WHERE Id=?".
            Assert.Equal("UPDATE DeletedMessages SET " + columns.Substring("Id, ".Length).Replace(",", "=?,") + "=? WHERE Id=?",
                MessageUtil.GetMessageUpdateStmt(Enum_Store.eDeleted));
        }

        [Fact]
        public void EventDispatcher_HandsAStoredMessageToTheClientWhoseFilterMatches()
        {
            var received = new List<string>();
            var done = new ManualResetEvent(false);
            // The constructor's callback receives internal errors; each error is recorded, so it
            // would show up in the final comparison.
            EventDispatcher dispatcher = new EventDispatcher((sender, e) => { lock (received) received.Add("error " + e.Message); });

            ClientSession critical = new ClientSession();
            MessageFilter criticalFilter = new MessageFilter();
            // One session filters on eCritical and the other on eCoolThings; the message stored
            // below has severity Alert and is expected to reach only the critical session.
            criticalFilter.SetFilterMsgProperty(Message.SEVERITY, eSeverity.eCritical);
            critical.AddFilter(criticalFilter, (type, messages) => { lock (received) received.Add("critical " + type + " " + ((Message)messages[0]).Id); done.Set(); });
            ClientSession offers = new ClientSession();
            MessageFilter offersFilter = new MessageFilter();
            offersFilter.SetFilterMsgProperty(Message.SEVERITY, eSeverity.eCoolThings);
            offers.AddFilter(offersFilter, (type, messages) => { lock (received) received.Add("offers " + ((Message)messages[0]).Id); });
            dispatcher.registerClientSession(critical);
            dispatcher.registerClientSession(offers);

            // Delivery is awaited through done, which only the critical callback sets, for up to
            // five seconds.
            dispatcher.start();
            MessageList stored = new MessageList();
            stored.Add(new Message { Id = "HPHC-disk", Severity = eSeverity.Alert });
            dispatcher.addEventInfo(new EventInfo("client", stored, EventType.MESSAGE_STORED, Enum_Store.LongTerm));
            Assert.True(done.WaitOne(5000));
            dispatcher.stop();

            // Exactly one entry: the offers session got nothing, no error was raised, and the type
            // came through as eNewMessage.
            Assert.Equal(new[] { "critical eNewMessage HPHC-disk" }, received);
        }

        /// <summary>A store that keeps what the wrapper writes.</summary>
        class RecordingServer : IMessagingServer
        {
            /// <summary>
            /// Each override that touches Stored locks it, and GetMessages hands back a copy, so
            /// callers never hold the live list.
            /// </summary>
            public readonly MessageList Stored = new MessageList();
            /// <summary>
            /// Subscriptions to InternalError are accepted and dropped.
            /// </summary>
            public override event InternalErrorDelegateType InternalError { add { } remove { } }
            public override void StartServices() { }
            public override string Connect() { return "hpsu-client"; }
            public override void DisConnect(string ClientID) { }
            public override void SubscribeForEvents(string ClientID, MessageFilter MsgFilter, MessageAlert CallBack) { }
            public override void GetMessages(string ClientID, MessageObservableCollection ObsCol, MessageFilter MsgFilter) { }
            public override MessageCollectionView GetMessageCollectionView(string ClientID, MessageFilter MsgFilter) { return null; }
            public override MessageList GetMessages(string ClientID, MessageFilter MsgFilter) { MessageList copy = new MessageList(); lock (Stored) copy.AddRange(Stored); return copy; }
            public override MessageList GetMessages(string ClientID, MessageFilter MsgFilter, bool ReturnAll) { return GetMessages(ClientID, MsgFilter); }
            public override void DeleteMessageBasedOnFilter(string ClientID, MessageFilter MsgFilter) { }
            public override void DeleteSelectedMessages(string ClientID, MessageList MsgList, Enum_Store Store) { lock (Stored) foreach (object m in MsgList) Stored.Remove(m); }
            public override void MoveMessageBasedOnFilter(string ClientID, Enum_Store ToStore, MessageFilter MsgFilter) { }
            public override void MoveSelectedMessages(string ClientID, MessageList MsgList, Enum_Store FromStore, Enum_Store ToStore) { }
            public override void StoreMessage(string ClientID, MessageList MsgList, Enum_Store Store) { lock (Stored) Stored.AddRange(MsgList); }
            public override void UpdateMessage(string ClientID, Message msg, Enum_Store Store) { }
            public override object GetWrapperByFullName(string name) { return null; }
        }

        [Fact]
        public void HPSUWrapper_TurnsTheUpdatesFileIntoMessages()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dv-hpsu-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Title holds escaped html markup, and the stored title is expected to have the html
            // tags removed.
            File.WriteAllText(Path.Combine(folder, "Contents.dat"),
                "<Contents><Content ID='7' PackageID='sp4711' Title='&lt;html&gt;BIOS update&lt;/html&gt;' Description='Fixes the fan' /></Contents>");
            const string keyPath = @"SOFTWARE\MellaDor\IXVEVO Software Update";
            // The wrapper is expected to read its folder from the Run value of this key under
            // HKEY_LOCAL_MACHINE.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyPath))
                key.SetValue("Run", folder);
            try
            {
                RecordingServer server = new RecordingServer();
                HPSUWrapper wrapper = new HPSUWrapper();
                wrapper.start(server);

                // Assert.Single fails unless exactly one message was stored; the Id joins HPSU
                // with content ID 7, and the package ID becomes the action parameter.
                Message update = (Message)Assert.Single(server.Stored);
                Assert.Equal("HPSU:7", update.Id);
                Assert.Equal("HPSU", update.AppID);
                Assert.Equal("sp4711", update.ActionParameterList);
                Assert.Equal("HPSUCMD", update.ActionType);
                Assert.Equal("BIOS update", update.Title);
                Assert.Equal(eSeverity.eRecommended, update.Severity);
                Assert.Equal(eBatchUpdateble.eYes, update.BatchUpdateble);
                // start is expected to set SuppressNotify to 1, and stop to set it back to 0.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
                    Assert.Equal(1, key.GetValue("SuppressNotify"));

                wrapper.stop();
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
                    Assert.Equal(0, key.GetValue("SuppressNotify"));
            }
            finally
            {
                // Removes the whole key, including the values the wrapper wrote.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\MellaDor\IXVEVO Software Update", false);
            }
        }
    }
}
