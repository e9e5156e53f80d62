/*
 * Carries one message-box alert: buttons, caption, title, a callback taking the result, and an
 * optional exception.
 */
using System.Windows;
using CalvoMex.MVVM;
using GalaSoft.MvvmLight.CommandWpf;

namespace PLS.ViewModels
{
    public class AlertInfo
    {
        public MessageBoxButton ButtonOptions;

        public string Caption;

        public string Title;
        public System.Action<MessageBoxResult> CallBack;
        public System.Exception Exception;
    }
}
