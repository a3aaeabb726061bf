/*
 * Tests Form1 against a temporary file whose first four lines give client size and three RGB
 * colours, followed by one line per key box: code, caption, x, y, width, height. Live tests press
 * real keys with the xdotool command and pump messages until a box's colour changes. A reflection
 * test checks that closing the form ends its polling thread.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace KeyViewer.Tests
{
    public class Form1Tests
    {
        static readonly Color Back = Color.FromArgb(10, 20, 30);
        static readonly Color Highlight = Color.FromArgb(250, 100, 0);

        static Form1 Open(params string[] keyLines)
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, new[] { "120 60", "10 20 30", "200 200 200", "250 100 0" }.Concat(keyLines));
            return new Form1(path);
        }

        static void Xdotool(string args)
        {
            Process.Start("xdotool", args).WaitForExit();
        }

        static bool Becomes(Label box, Color colour)
        {
            // Polls up to 300 times with 10 ms sleeps, about three seconds, pumping messages so
            // queued updates run, then reports whether the colour arrived.
            for (int i = 0; i < 300 && box.BackColor != colour; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return box.BackColor == colour;
        }

        [Fact]
        public void LayoutFileGivesSizeColoursAndBoxes()
        {
            using (Form1 f = Open("87 W 0 0 50 40", "65 A 60 10 40 30"))
            {
                Assert.Equal(new Size(120, 60), f.ClientSize);
                Assert.Equal(Back, f.BackColor);
                Label[] boxes = f.Controls.OfType<Label>().ToArray();
                Assert.Equal(new[] { "W", "A" }, boxes.Select(l => l.Text));
                Assert.Equal(new Rectangle(0, 0, 50, 40), boxes[0].Bounds);
                Assert.Equal(new Rectangle(60, 10, 40, 30), boxes[1].Bounds);
            }
        }

        [Fact]
        public void RepeatedKeyCodeThrows()
        {
            Assert.Throws<ArgumentException>(() => Open("87 W 0 0 50 40", "87 X 60 0 50 40"));
        }

        [Fact]
        public void HeldKeyLightsItsBoxUntilReleased()
        {
            // Makes control access from a non-UI thread throw, so a highlight set directly from
            // the polling thread fails instead of passing silently.
            Control.CheckForIllegalCrossThreadCalls = true;
            using (Form1 f = Open("87 W 0 0 50 40", "65 A 60 0 50 40"))
            {
                f.Show();
                Label w = (Label)f.Controls[0], a = (Label)f.Controls[1];
                try
                {
                    Xdotool("keydown w");
                    Assert.True(Becomes(w, Highlight));
                    Assert.Equal(Back, a.BackColor);
                }
                finally
                {
                    // Releasing in finally stops the key staying down on the desktop when an
                    // assertion fails.
                    Xdotool("keyup w");
                }
                Assert.True(Becomes(w, Back));
                f.Close();
            }
        }

        [Fact]
        public void ClosingStopsThePollingThread()
        {
            Form1 f = Open("87 W 0 0 50 40");
            f.Show();
            // Reads the private field by name, so renaming it breaks this test.
            Thread t = (Thread)typeof(Form1).GetField("t", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
            Assert.True(t.IsAlive);
            f.Close();
            // Join returns false if the thread still runs after two seconds.
            Assert.True(t.Join(2000));
        }
    }
}
