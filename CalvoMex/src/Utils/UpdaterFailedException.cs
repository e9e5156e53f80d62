/*
 * Defines UpdaterFailedException with the three usual Exception constructors, each passing its
 * arguments to the base class.
 */
using CalvoMex.DRM;
using Newtonsoft.Json;
using System;
using System.Net.NetworkInformation;
using System.Windows;

namespace CalvoMex.Utils
{
    public class UpdaterFailedException : Exception
    {
        public UpdaterFailedException() : base() { }
        public UpdaterFailedException(string message) : base(message) { }
        public UpdaterFailedException(string message, Exception inner) : base(message, inner) { }
    }
}
