/*
 * Disposable Windows Forms dialog abstraction offering modeless Show and modal ShowDialog, each
 * optionally with an owner window.
 */
using System;
using System.Windows.Forms;

namespace Welvalia.Pams.License.Client.NativeHelpers
{
    public interface IWinformsUIAskedOnceAndCachedForm : IDisposable
    {
        void Show(IWin32Window owner);
        DialogResult ShowDialog();
        DialogResult ShowDialog(IWin32Window owner);
    }
}
