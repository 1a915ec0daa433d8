// Stand-in for the host's variant of the Gma.System.MouseKeyHook keyboard hook (its KeyDownExt/KeyUpExt events and
// KeyEventArgsExt.IsExtended are not in the public package): it reports the keys pressed in this application, with
// their scan codes, before WPF handles them.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Input;

namespace Gma.System.MouseKeyHook
{
    public class KeyEventArgsExt : global::System.Windows.Forms.KeyEventArgs
    {
        public KeyEventArgsExt(Keys keyData, int scanCode, bool isExtended) : base(keyData)
        {
            ScanCode = scanCode;
            IsExtended = isExtended;
        }

        public int ScanCode { get; }
        public bool IsExtended { get; }
    }

    public interface IKeyboardMouseEvents : IDisposable
    {
        event EventHandler<KeyEventArgsExt> KeyDownExt;
        event EventHandler<KeyEventArgsExt> KeyUpExt;
    }

    public static class Hook
    {
        /// <summary>
        /// Unlike the library, which installs a system-wide low-level hook here, this stub listens
        /// on WPF's InputManager, so keys typed into other applications never reach it.
        /// </summary>
        public static IKeyboardMouseEvents GlobalEvents() => new KeyboardEvents();

        private class KeyboardEvents : IKeyboardMouseEvents
        {
            private static readonly Key[] extendedKeys =
            {
                Key.RightCtrl, Key.RightAlt, Key.Insert, Key.Delete, Key.Home, Key.End, Key.PageUp, Key.PageDown,
                Key.Left, Key.Right, Key.Up, Key.Down, Key.Divide, Key.NumLock, Key.PrintScreen,
            };

            [DllImport("user32.dll")]
            private static extern uint MapVirtualKey(uint code, uint mapType);

            public KeyboardEvents() => InputManager.Current.PreProcessInput += OnPreProcessInput;

            public event EventHandler<KeyEventArgsExt> KeyDownExt;
            public event EventHandler<KeyEventArgsExt> KeyUpExt;

            private void OnPreProcessInput(object sender, PreProcessInputEventArgs e)
            {
                if (!(e.StagingItem.Input is global::System.Windows.Input.KeyEventArgs key) || key.RoutedEvent != Keyboard.PreviewKeyDownEvent && key.RoutedEvent != Keyboard.PreviewKeyUpEvent)
                    return;
                var pressed = key.Key == Key.System ? key.SystemKey : key.Key;
                int virtualKey = KeyInterop.VirtualKeyFromKey(pressed);
                var args = new KeyEventArgsExt((Keys)virtualKey | HeldModifiers(), (int)MapVirtualKey((uint)virtualKey, 0), extendedKeys.Contains(pressed));
                (key.RoutedEvent == Keyboard.PreviewKeyDownEvent ? KeyDownExt : KeyUpExt)?.Invoke(this, args);
                // Here Handled only marks the WPF input as handled; in the library it keeps the
                // key from reaching other applications.
                if (args.Handled)
                    key.Handled = true;
            }

            private static Keys HeldModifiers() =>
                (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) ? Keys.Shift : Keys.None)
                | (Keyboard.Modifiers.HasFlag(ModifierKeys.Control) ? Keys.Control : Keys.None)
                | (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) ? Keys.Alt : Keys.None);

            public void Dispose() => InputManager.Current.PreProcessInput -= OnPreProcessInput;
        }
    }
}
