/*
 * Checks how the COM helpers count and release references. Most tests wrap a NativeCom object one
 * or more times, run the code under test, and then read NativeCom.Count. They expect it back at 1
 * once the code has let go of every wrapper reference it was given. Tests that subscribe to the
 * static ErrorOccured event detach in finally, so later tests see only their own errors.
 */
using System;
using System.Collections.Generic;
using caltevia.Common.Core;
using caltevia.Common.Core.EventArgs;
using Xunit;

namespace caltevia.Common.Tests.Core
{
    public class ComTests
    {
        [Fact]
        public void COMHelper_ReleasesInReverseOrderAndIgnoresNull()
        {
            NativeCom first = new NativeCom(), second = new NativeCom();
            var helper = new COMHelper();
            helper.Add(first.NewWrapper());
            // The null entry is skipped, so Release reports 2 for three Add calls.
            helper.Add(null);
            helper.Add(second.NewWrapper());

            Assert.Equal(2, helper.Release());
            Assert.Equal(1u, first.Count);
            Assert.Equal(1u, second.Count);
            // LastRelease records when each release happened, so this checks that the later-added
            // wrapper went first.
            Assert.True(second.LastRelease < first.LastRelease);
            // The first Release emptied the helper, so a second one finds nothing.
            Assert.Equal(0, helper.Release());
        }

        [Fact]
        public void COMHelper_FinalReleaseAndDisposeDropWrappers()
        {
            var twice = new NativeCom();
            var final = new COMHelper();
            var wrapper = twice.NewWrapper();
            // This extra wrapper raises the runtime count on the same object to 2 without being
            // added to the helper. The test expects FinalRelease on the one added wrapper to drop
            // both.
            twice.NewWrapper();
            final.Add(wrapper);
            Assert.Equal(1, final.FinalRelease());
            Assert.Equal(1u, twice.Count);

            var disposed = new NativeCom();
            using (var helper = new COMHelper())
            {
                helper.Add(disposed.NewWrapper());
            }
            Assert.Equal(1u, disposed.Count);
        }

        [Fact]
        public void ReleaseComObject_NullGivesZeroAndFailureGivesMinusOneWithError()
        {
            var errors = new List<Exception>();
            EventHandler<ExceptionEventArgs> handler = (s, e) => errors.Add(e.Exception);
            // ErrorOccured is static, so the handler must be removed in finally.
            COMHelper.ErrorOccured += handler;
            try
            {
                // Null counts as nothing released and raises no error. A plain object is not a COM
                // object, so each such call returns -1 and reports an ArgumentException.
                Assert.Equal(0, COMHelper.ReleaseComObject(null));
                Assert.Equal(0, COMHelper.FinalReleaseComObject(null));
                Assert.Equal(-1, COMHelper.ReleaseComObject(new object()));
                Assert.Equal(-1, COMHelper.FinalReleaseComObject(new object()));
#pragma warning disable CS0618
                Assert.Equal(-1, COMHelper.ReleaseCOMObj(new object()));
                Assert.Equal(-1, COMHelper.FinalReleaseCOMObj(new object()));
#pragma warning restore CS0618
                Assert.Equal(4, errors.Count);
                Assert.All(errors, e => Assert.IsType<ArgumentException>(e));

                // A release that fails inside the static method is still counted.
                var helper = new COMHelper();
                helper.Add(new object());
                Assert.Equal(1, helper.Release());
                Assert.Equal(5, errors.Count);
            }
            finally
            {
                COMHelper.ErrorOccured -= handler;
            }
        }

        [Fact]
        public void GetReferenceCount_CountsWrapperReferencesAndLeavesThem()
        {
            var com = new NativeCom();
            var wrapper = com.NewWrapper();
            com.NewWrapper();
            var before = com.Count;

            Assert.Equal(2, COMHelper.GetReferenceCount(wrapper));
            // Reading the reference count must leave the native count where it was.
            Assert.Equal(before, com.Count);
        }

        [Fact]
        public void PassThroughAction_ReturnsResultAndReleasesWhatItMade()
        {
            var made = new NativeCom();
            Assert.Equal("done", COMHelper.PassThroughAction(() => made.NewWrapper(), o => "done"));
            Assert.Equal(1u, made.Count);

            NativeCom outer = new NativeCom(), inner = new NativeCom();
            // Both objects made along the chain are released, and the last function's result is
            // returned.
            Assert.Equal(42, COMHelper.PassThroughAction(() => outer.NewWrapper(), o => inner.NewWrapper(), o => 42));
            Assert.Equal(1u, outer.Count);
            Assert.Equal(1u, inner.Count);
        }

        [Fact]
        public void PassThroughAction_ReleasesBothWhenTheLastStepThrows()
        {
            NativeCom outer = new NativeCom(), inner = new NativeCom();
            // The exception from the last step propagates, yet both objects made before it are
            // still released.
            Assert.Throws<InvalidOperationException>(() =>
                COMHelper.PassThroughAction<object, object, int>(() => outer.NewWrapper(), o => inner.NewWrapper(), o => throw new InvalidOperationException()));
            Assert.Equal(1u, outer.Count);
            Assert.Equal(1u, inner.Count);
        }

        [Fact]
        public void EnumerableWrappers_RejectANonComEnumerable()
        {
            // A List<int> is not a COM enumerable, so both spellings of the wrapper reject it in
            // the constructor.
            Assert.Throws<ArgumentException>(() => new ComEnumerableWrapper<int>(new List<int> { 1 }));
            Assert.Throws<ArgumentException>(() => new COMEnumerableWrapper<int>(new List<int> { 1 }));
        }

        /// <summary>
        /// GetComObjectParent is tested on plain classes that only have a Parent property.
        /// </summary>
        public class Node { public object Parent { get; set; } }
        public class Folder : Node { }

        [Fact]
        public void GetComObjectParent_ReturnsParentOfTheTypeOrNull()
        {
            var folder = new Folder();
            Assert.Same(folder, ComUtilities.GetComObjectParent<Folder>(new Node { Parent = folder }));
            // With no parent the result is null rather than an exception.
            Assert.Null(ComUtilities.GetComObjectParent<Folder>(new Node()));
        }

        [Fact]
        public void OfficeAppInstanceWrapper_DisposeFinalReleasesTheInstance()
        {
            var app = new NativeCom();
            var wrapper = new OfficeAppInstanceWrapper<object>(app.NewWrapper(), true) { TryQuitOnDispose = true };
            // This second reference is made after construction, so only a final release on Dispose
            // brings the count back to 1.
            app.NewWrapper();
            Assert.NotNull(wrapper.Instance);

            wrapper.Dispose();

            Assert.Equal(1u, app.Count);
            // After Dispose, Instance throws ObjectDisposedException instead of handing out a
            // released object.
            Assert.Throws<ObjectDisposedException>(() => wrapper.Instance);
        }
    }
}
