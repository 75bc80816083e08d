/*
 * Exercises the Outlook item helpers against the in-memory Outlook fakes imported from
 * OutlookModel. It covers typed MAPI property descriptions read and written through the accessor
 * wrapper, and entry-id proxies that find their item again and compare by type and ids. It also
 * checks when the shutdown wrapper raises its single Shutdown notice on new and older hosts, and
 * the user-property toggle strategy with the ribbon toggle state built on it.
 */
using System;
using System.Collections.Generic;
using AddinExpress.MSO;
using caltevia.Common.MAPI;
using caltevia.Common.Outlook;
using caltevia.Common.Outlook.MAPI;
using caltevia.Common.Outlook.UI;
using Microsoft.Office.Interop.Outlook;
using Xunit;
using static caltevia.Common.Tests.OutlookModel;

namespace caltevia.Common.Tests.Outlook
{
    public class ItemTests
    {
        /// <summary>
        /// xUnit builds a fresh instance for each test, so every test starts with an empty fake
        /// session.
        /// </summary>
        readonly NameSpace session = new NameSpace();

        [Fact]
        public void PropertyDescriptions_SetGetAndDeleteThroughTheAccessor()
        {
            var mail = new MailItem();
            var accessor = new OutlookMAPIPropertyAccessor(mail.PropertyAccessor, false);
            var flag = new PropertyDescription.Bool("http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/Flag");
            var count = new PropertyDescription<int>(Tag + "10000003");

            flag.SetValue(accessor, true);
            count.SetValue(accessor, 12);
            Assert.True(flag.GetValue(accessor));
            Assert.Equal(12, count.GetValue(accessor));
            Assert.True((bool)mail.PropertyAccessor.GetProperty(flag.Namespace));

            // The second delete reports false because the property is already gone, and reading it
            // afterwards fails both ways: TryGetValue returns false and GetValue lets the
            // COMException through.
            Assert.True(flag.TryDelete(accessor));
            Assert.False(flag.TryDelete(accessor));
            Assert.False(flag.TryGetValue(accessor, out var missing));
            Assert.Throws<System.Runtime.InteropServices.COMException>(() => flag.GetValue(accessor));
            // Stores a string under a tag that is then read as an int, so the conversion fails;
            // TryGetValue must return false and leave the out value at default(int), 0.
            mail.PropertyAccessor.SetProperty(Tag + "1000001F", "many");
            Assert.False(new PropertyDescription<int>(Tag + "1000001F").TryGetValue(accessor, out var unconvertible));
            Assert.Equal(0, unconvertible);
            accessor.Dispose();
        }

        [Fact]
        public void Proxies_FindTheirItemAgainAndCompareByTypeAndIds()
        {
            var inbox = session.Add(new MAPIFolder { EntryID = "F1", StoreID = "S1" });
            var mail = session.Add(new MailItem { EntryID = "M1", Parent = inbox });
            var proxy = MailItemProxy.Create(mail);

            // The proxy keeps only entry id and store id, and GetItem looks the item up again in
            // the session, so the same fake instance comes back.
            Assert.Same(mail, proxy.GetItem(session));
            Assert.Same(inbox, FolderProxy.Create(inbox).GetItem(session));
            Assert.Equal(proxy, new MailItemProxy("M1", "S1"));
            Assert.Equal(proxy.GetHashCode(), new MailItemProxy("M1", "S1").GetHashCode());
            Assert.NotEqual(proxy, new MailItemProxy("M1", "S2"));
            // A lower-case entry id gives a different proxy, so ids are compared case-sensitively.
            Assert.NotEqual(proxy, new MailItemProxy("m1", "S1"));
            // Identical ids on a mail proxy and a folder proxy are still unequal, so the proxy
            // type is part of equality.
            Assert.False(new MailItemProxy("F1", "S1").Equals(new FolderProxy(inbox)));
            // Equal proxies also hash alike, so the set keeps one entry.
            Assert.Single(new HashSet<EntryIDItemProxyBase>(new EntryIDItemProxyBase[] { proxy, new MailItemProxy("M1", "S1") }));
        }

        [Fact]
        public void Proxies_GiveNullForAnItemOutsideAFolderOrOfAnotherType()
        {
            // The parent is a plain object rather than a folder, so there is no store id to
            // capture and Create returns null.
            Assert.Null(MailItemProxy.Create(new MailItem { EntryID = "M2", Parent = new object() }));
            var folder = session.Add(new MAPIFolder { EntryID = "F1", StoreID = "S1" });
            session.Add(new _AppointmentItem { EntryID = "A1", Parent = folder });
            // The stored item under A1 is an appointment, so a mail proxy resolving it gets null
            // instead of an item of the wrong type.
            Assert.Null(new MailItemProxy("A1", "S1").GetItem(session));
        }

        [Fact]
        public void ShutdownWrapper_NewHostRaisesShutdownOnceOnQuit()
        {
            // A major version 16 host with Preferred shutdown is expected to signal shutdown
            // through Quit, not AddinBeginShutdown.
            var module = new ADXAddinModule { HostMajorVersion = 16, OutlookShutdownBehavior = OutlookShutdownBehavior.Preferred };
            var events = new ADXOutlookAppEvents();
            var notices = new List<bool>();
            new OutlookShutdownWrapper(module, events).Shutdown += (s, e) => notices.Add(e.NewFastShutdownBehavior);

            module.RaiseAddinBeginShutdown();
            Assert.Empty(notices);
            events.RaiseQuit();
            // Quit is raised twice but only one notice arrives, with NewFastShutdownBehavior true.
            events.RaiseQuit();
            Assert.Equal(new[] { true }, notices);
        }

        [Fact]
        public void ShutdownWrapper_OlderHostRaisesShutdownOnAddinBeginShutdown()
        {
            // Covers an older host and a version 16 host with a different behavior setting; both
            // should signal shutdown only on AddinBeginShutdown.
            foreach (var module in new[] { new ADXAddinModule { HostMajorVersion = 12 }, new ADXAddinModule { HostMajorVersion = 16, OutlookShutdownBehavior = (OutlookShutdownBehavior)1 } })
            {
                var events = new ADXOutlookAppEvents();
                var notices = new List<bool>();
                new OutlookShutdownWrapper(module, events).Shutdown += (s, e) => notices.Add(e.NewFastShutdownBehavior);

                events.RaiseQuit();
                Assert.Empty(notices);
                module.RaiseAddinBeginShutdown();
                // The repeated AddinBeginShutdown still yields one notice, this time with
                // NewFastShutdownBehavior false.
                module.RaiseAddinBeginShutdown();
                Assert.Equal(new[] { false }, notices);
            }
        }

        [Fact]
        public void ShutdownWrapper_AFailingHandlerReachesError()
        {
            var module = new ADXAddinModule { HostMajorVersion = 12 };
            var wrapper = new OutlookShutdownWrapper(module, new ADXOutlookAppEvents());
            var failure = new InvalidOperationException();
            Exception reported = null;
            // The handler's exception is routed to Error as the same instance, and
            // RaiseAddinBeginShutdown itself must not throw or the test would fail.
            wrapper.Shutdown += (s, e) => throw failure;
            wrapper.Error += (s, e) => reported = e.Exception;

            module.RaiseAddinBeginShutdown();

            Assert.Same(failure, reported);
        }

        [Fact]
        public void UserPropertyStrategy_PersistsReadsAndRemovesTheState()
        {
            var mail = new MailItem();
            var strategy = new UserPropertyToggleStatePersistanceStrategy("Secure");
            // With nothing stored yet, the caller's default (true) is returned.
            Assert.True(strategy.GetPersistedToggleState(mail, true));

            // The state is written as the string "1" or "0", and a stored value wins over the
            // default passed on read.
            strategy.PersistToggleState(mail, true);
            Assert.Equal("1", mail.UserProperties.Find("Secure", null).Value);
            Assert.True(strategy.GetPersistedToggleState(mail, false));
            strategy.PersistToggleState(mail, false);
            Assert.Equal("0", mail.UserProperties.Find("Secure", null).Value);
            Assert.False(strategy.GetPersistedToggleState(mail, true));

            strategy.RemoveToggleState(mail);
            Assert.Null(mail.UserProperties.Find("Secure", null));
            // Removing an absent property again must not throw.
            strategy.RemoveToggleState(mail);
            // An object that is not an Outlook item cannot take a write, which throws
            // ArgumentException, while a read just falls back to the default.
            Assert.Throws<ArgumentException>(() => strategy.PersistToggleState(new object(), true));
            Assert.True(strategy.GetPersistedToggleState(new object(), true));
        }

        [Fact]
        public void ToggleButtonState_ReadsAndRemovesTheStateOnAnItem()
        {
            var mail = new MailItem();
            // Shares the "Secure" property name with the strategy used below, so a state persisted
            // directly is seen by the button state.
            var state = new AdxToggleButtonState(new ADXRibbonButton(), false, new UserPropertyToggleStatePersistanceStrategy("Secure"));
            Assert.False(state.GetStateFromItem(mail));
            new UserPropertyToggleStatePersistanceStrategy("Secure").PersistToggleState(mail, true);
            Assert.True(state.GetStateFromItem(mail));
            state.RemoveStateFromItem(mail);
            Assert.False(state.GetStateFromItem(mail));

            // Built without a persistence strategy, so every per-item read or removal throws
            // InvalidOperationException.
            var withoutStrategy = new AdxToggleButtonState(new ADXRibbonButton(), true);
            Assert.Throws<InvalidOperationException>(() => withoutStrategy.GetStateFromItem(mail));
            Assert.Throws<InvalidOperationException>(() => withoutStrategy.RemoveStateFromItem(mail));
        }
    }
}
