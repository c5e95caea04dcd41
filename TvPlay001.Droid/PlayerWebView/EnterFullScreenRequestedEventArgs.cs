/*
 * Carries the View that asks to enter full screen, exposed read-only through the View property.
 */
using System;
using Android.Views;

namespace TvPlay001.Droid.PlayerWebView
{
    public class EnterFullScreenRequestedEventArgs : EventArgs
    {
        public EnterFullScreenRequestedEventArgs(View view)
        {
            View = view;
        }

        public View View { get; }
    }
}
