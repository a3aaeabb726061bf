/*
 * Shows a window of key boxes laid out from a text file and highlights each box while its key is
 * held down. The constructor reads the file: the first line is the client size, the next three are
 * background, text and highlight RGB colours, and each later line gives a key code, caption, x, y,
 * width and height, separated by single spaces. On load, a background thread polls every listed
 * key about every 10 ms and recolours the boxes through Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace KeyViewer
{
    public class Form1 : Form
    {
        private Color back;
        private Color front;
        private Color highlight;
        private Thread t;
        private string path;

        [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern short GetAsyncKeyState(int nVirtKey);

        /// <summary>
        /// Maps each virtual-key code to its box; a code repeated in the file makes Add throw.
        /// </summary>
        private Dictionary<int, Label> keys = new Dictionary<int, Label>();
        private char[] space = { ' ' };

        private System.ComponentModel.IContainer components = null;

        public Form1(string path)
        {
            this.path = path;
            InitializeComponent();
        }

        /// <summary>
        /// The font size is the smaller box side divided by three in integers, so a 60 by 45 box
        /// gets size 15.
        /// </summary>
        private void InitializeComponent()
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                StreamReader r = new StreamReader(fs);

                string s = r.ReadLine();
                string[] split = s.Split(space);
                ClientSize = new Size(int.Parse(split[0]), int.Parse(split[1]));

                s = r.ReadLine();
                split = s.Split(space);
                back = Color.FromArgb(int.Parse(split[0]), int.Parse(split[1]), int.Parse(split[2]));

                s = r.ReadLine();
                split = s.Split(space);
                front = Color.FromArgb(int.Parse(split[0]), int.Parse(split[1]), int.Parse(split[2]));

                s = r.ReadLine();
                split = s.Split(space);
                highlight = Color.FromArgb(int.Parse(split[0]), int.Parse(split[1]), int.Parse(split[2]));

                while (!r.EndOfStream)
                {
                    s = r.ReadLine();
                    split = s.Split(space);
                    Label l = new Label();
                    l.BackColor = back;
                    l.BorderStyle = BorderStyle.FixedSingle;
                    l.ForeColor = front;
                    l.Location = new Point(int.Parse(split[2]), int.Parse(split[3]));
                    l.Size = new Size(int.Parse(split[4]), int.Parse(split[5]));
                    l.Font = new Font("나눔바른고딕", Math.Min(l.Size.Width, l.Size.Height) / 3, FontStyle.Regular);
                    l.Text = split[1];
                    l.TextAlign = ContentAlignment.MiddleCenter;
                    keys.Add(int.Parse(split[0]), l);
                    Controls.Add(l);
                }
            }
            FormBorderStyle = FormBorderStyle.FixedToolWindow;

            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Text = "KeyViewer";
            this.BackColor = back;
            FormClosed += Form1_FormClosed;
            Load += Form1_Load;
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            t = new Thread(Process);
            t.Start();
        }

        private void Process()
        {
            List<int> l = keys.Keys.ToList();
            try
            {
                while (true)
                {
                    foreach (int i in l)
                    {
                        // The result is a short, and its high bit 0x8000 is set while the key is
                        // down.
                        if ((GetAsyncKeyState(i) & 0x8000) > 0)
                        {
                            // Label properties are set on the UI thread through Invoke, because
                            // this loop runs on another thread.
                            keys[i].Invoke((MethodInvoker)(() => keys[i].BackColor = highlight));
                        }
                        else
                        {
                            keys[i].Invoke((MethodInvoker)(() => keys[i].BackColor = back));
                        }
                    }
                    Thread.Sleep(10);
                }
            }
            catch (Exception e)
            {
                // An exception from Invoke or the key check ends the loop and exits the
                // application.
                Console.WriteLine(e.StackTrace);
                Application.Exit();
            }
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            t.Abort();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
