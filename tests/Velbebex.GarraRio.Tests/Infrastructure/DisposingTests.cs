using System;
using System.Collections.Generic;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs;
using Xunit;

namespace Velbebex.GarraRio.Tests.Infrastructure
{
    /// <summary>
    /// A dialog's view closes when its view model disposes: the view subscribes to WhenDisposing (through
    /// <see cref="Disposable"/>, as ChannelSetupView reads it) and is told which view model is disposing.
    /// </summary>
    public class DisposingTests
    {
        [Fact]
        public void AnsweringADialogTellsItsViewOnceWhichViewModelIsDisposing()
        {
            var dialog = new ConfirmationViewModel("Delete", "Delete the notes?");
            var told = new List<IDisposable>();
            ((Disposable)dialog).WhenDisposing.Subscribe(told.Add);

            dialog.Yes.Execute(null);
            dialog.Dispose();

            Assert.Equal(new IDisposable[] { dialog }, told);
            Assert.True(dialog.IsDisposed);
        }
    }
}
