/*
 * Runs a Form1 window built from the first command-line argument.
 */
using System;
using System.Windows.Forms;

namespace KeyViewer
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new Form1(args[0]));
        }
    }
}
