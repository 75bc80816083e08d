/*
 * Checks the message box helpers and ObservableObject. The message box test runs on UiThread's STA
 * thread and uses UiThread.Answer to click a named button on the box that opens, so each helper's
 * return value is checked per button. MessageBoxTitle is static: it is set at the start and
 * cleared at the end.
 */
using System.ComponentModel;
using System.Windows.Forms;
using caltevia.Common.Core;
using Xunit;

namespace caltevia.Common.Tests.Core
{
    public class UiTests
    {
        [Fact]
        public void MessageBoxHelper_ReturnsTheAnswerUnderItsTitle()
        {
            UiThread.Run(() =>
            {
                MessageBoxHelper.MessageBoxTitle = "My add-in";
                string title = null;
                // The inspect callback reads the form's Text before the click, which shows that
                // the box uses MessageBoxTitle as its caption.
                Assert.True(UiThread.Answer("Yes", () => MessageBoxHelper.ShowYesNo("Go on?"), f => title = f.Text));
                Assert.Equal("My add-in", title);
                Assert.False(UiThread.Answer("No", () => MessageBoxHelper.ShowYesNo("Go on?")));
                Assert.True(UiThread.Answer("OK", () => MessageBoxHelper.ShowOKCancel("Save?")));
                Assert.False(UiThread.Answer("Cancel", () => MessageBoxHelper.ShowOKCancel("Save?")));
                Assert.True(UiThread.Answer("Yes", () => MessageBoxHelper.ShowYesNoCancel("Keep?")));
                Assert.False(UiThread.Answer("No", () => MessageBoxHelper.ShowYesNoCancel("Keep?")));
                // ShowYesNoCancel returns a nullable result: Yes gives true, No gives false and
                // Cancel gives null.
                Assert.Null(UiThread.Answer("Cancel", () => MessageBoxHelper.ShowYesNoCancel("Keep?")));
                // The Show methods that return nothing are wrapped in lambdas returning true
                // because Answer needs a Func<T>. These lines check only that OK closes each box.
                Assert.True(UiThread.Answer("OK", () => { MessageBoxHelper.ShowInfo("Info"); return true; }));
                Assert.True(UiThread.Answer("OK", () => { MessageBoxHelper.ShowWarning("Warning"); return true; }));
                Assert.True(UiThread.Answer("OK", () => { MessageBoxHelper.ShowError("Error"); return true; }));
                MessageBoxHelper.MessageBoxTitle = null;
            });
        }

        /// <summary>
        /// Exposes both of ObservableObject's raise methods so the test can check that each one
        /// notifies.
        /// </summary>
        class Person : ObservableObject
        {
            public void Rename() => RaisePropertyChanged("Name");
            public void Move() => OnPropertyChanged("Address");
        }

        [Fact]
        public void ObservableObject_RaisesPropertyChanged()
        {
            var person = new Person();
            // This is raised before any handler is attached, so it must not fail and it is not
            // counted.
            person.Rename();
            var names = "";
            person.PropertyChanged += (s, e) => names += e.PropertyName + ";";
            person.Rename();
            person.Move();
            Assert.Equal("Name;Address;", names);
        }
    }
}
