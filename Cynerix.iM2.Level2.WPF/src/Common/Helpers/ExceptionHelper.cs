/*
 * Turns an exception into display text, which is just its Message.
 */
using System;
using System.Windows;

namespace Cynerix.iM2.Level2.WPF.Common.Helpers
{
    internal static class ExceptionHelper
    {
        public static String GetDisplayString(Exception ex)
        {
            return ex.Message;
        }
    }
}
