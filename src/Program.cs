using System;
using System.Windows.Forms;

namespace ZALRIVIA.Selsadex
{
    static class Program
    {
        /// <summary>
        /// The first argument is the port type: 0 DB25 (the default), 1 USB.
        /// </summary>
        [STAThread]
        static void Main(String[] args)
        {
            Application.Run(new FormAI3204(args.Length > 0 ? Convert.ToInt32(args[0]) : 0));
        }
    }
}
