/*
 * A view model whose constructor reads the "clientAction" setting from SoftwareSettings as a
 * string, with "Demo" as the second argument, and prints the result.
 */
using CalvoMex.MVVM;
using System;
using CalvoMex.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;

namespace RendaBex
{
    public class MainViewModel:BindableBase
    {
        public CalvoMex.Data.Settings SoftwareSettings;

        public MainViewModel()
        {
            string actType = SoftwareSettings.GetSetting<string>("clientAction", "Demo");
            Console.WriteLine(actType);

        }
    }
}
