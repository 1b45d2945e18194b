/*
 * Tests drive the Big_Text window end to end by starting the real entry point on its own STA
 * thread and clicking its buttons by name. WithProgram finds the activated form, marshals each
 * test body onto the UI thread with Invoke, and finally closes the form and requires Main to
 * return. Press clicks numbered buttons and reads back RichTextBox1, so every shortcode check
 * compares the whole accumulated text. Mouse calls the protected mouse handlers through reflection
 * to test dragging the window by its header parts.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SimpleDiscordBigTextTool;
using Xunit;

public class BigTextTests
{
    // Starts the program through its own Main on a UI thread, runs act on that thread once the
    // window manager has placed and activated the window, then closes it and waits for Main.
    static void WithProgram(Action<Big_Text> act)
    {
        var main = new Thread(() => typeof(Big_Text).Assembly.EntryPoint.Invoke(null, null));
        main.SetApartmentState(ApartmentState.STA);
        main.Start();
        Big_Text form = null;
        // Polls every 20 ms for up to 500 tries, about ten seconds, until the new window becomes
        // the active form.
        for (int i = 0; i < 500 && form == null; i++)
        {
            Thread.Sleep(20);
            form = Form.ActiveForm as Big_Text;
        }
        Assert.NotNull(form);
        try
        {
            // Invoke blocks until act finishes on the UI thread, so an assertion failure there
            // surfaces in the test.
            form.Invoke(new Action(() => act(form)));
        }
        finally
        {
            // Some tests close the form themselves, and calling Invoke on a disposed form would
            // throw.
            if (!form.IsDisposed) form.Invoke(new Action(form.Close));
            Assert.True(main.Join(10000), "Main did not return");
        }
    }

    /// <summary>
    /// Searches nested children, and Single throws unless exactly one control has that name.
    /// </summary>
    static Control Find(Form form, string name) => form.Controls.Find(name, true).Single();

    static string Press(Form form, params int[] buttons)
    {
        foreach (int n in buttons) ((Button)Find(form, "Button" + n)).PerformClick();
        return Find(form, "RichTextBox1").Text;
    }

    /// <summary>
    /// Both ends are inclusive, so Range(5, 14) yields the ten numbers 5 through 14.
    /// </summary>
    static int[] Range(int from, int to) => Enumerable.Range(from, to - from + 1).ToArray();

    [Fact]
    public void DigitKeysAppendTheirShortcodesInOrder()
    {
        // Pressing Button5 again at the end shows that a repeated key appends again rather than
        // replacing.
        WithProgram(form => Assert.Equal(
            " :one: :two: :three: :four: :five: :six: :seven: :eight: :nine: :zero: :one:",
            Press(form, Range(5, 14).Concat(new[] { 5 }).ToArray())));
    }

    [Fact]
    public void LetterKeysAppendTheRegionalIndicatorOfTheirCaption()
    {
        WithProgram(form =>
        {
            int[] keys = Range(15, 40);
            string expected = string.Concat(keys.Select(n =>
                " :regional_indicator_" + Find(form, "Button" + n).Text.ToLowerInvariant() + ":"));
            Assert.Equal(expected, Press(form, keys));
        });
    }

    [Fact]
    public void ArrowKeysAppendArrowShortcodes()
    {
        WithProgram(form => Assert.Equal(" :arrow_up: :arrow_right: :arrow_down: :arrow_left:", Press(form, Range(41, 44))));
    }

    [Fact]
    public void SpaceAppendsThreeSpaces()
    {
        // Button 45 adds three spaces, and the next shortcode's own leading space makes four
        // between the two letters.
        WithProgram(form => Assert.Equal(" :regional_indicator_a:    :regional_indicator_b:", Press(form, 26, 45, 39)));
    }

    [Fact]
    public void ClearOutputEmptiesTheBox()
    {
        WithProgram(form =>
        {
            Assert.Equal("", Press(form, 4));
            // Clearing after several presses must also leave the box empty.
            Assert.Equal("", Press(form, 5, 41, 45, 4));
        });
    }

    [Fact]
    public void CloseButtonEndsTheProgram()
    {
        WithProgram(form =>
        {
            ((Button)Find(form, "Button1")).PerformClick();
            Assert.True(form.IsDisposed);
        });
    }

    [Fact]
    public void MinimizeButtonMinimizesTheWindow()
    {
        WithProgram(form =>
        {
            Press(form, 2);
            // The test holds the UI thread, so it pumps messages with DoEvents for about two
            // seconds to let the minimize take effect.
            for (int i = 0; i < 100 && form.WindowState != FormWindowState.Minimized; i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.Equal(FormWindowState.Minimized, form.WindowState);
        });
    }

    // Puts the real cursor on the control's local point and raises the mouse event there.
    static Point Mouse(Control control, string handler, MouseButtons button, Point local)
    {
        Point screen = Cursor.Position = control.PointToScreen(local);
        typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(control, new object[] { new MouseEventArgs(button, 1, local.X, local.Y, 0) });
        return screen;
    }

    [Theory]
    [InlineData("Panel1")]
    [InlineData("PictureBox1")]
    [InlineData("Label1")]
    public void DraggingTheHeaderKeepsTheWindowUnderTheCursor(string part)
    {
        WithProgram(form =>
        {
            Control header = Find(form, part);
            Point pressed = form.PointToClient(Mouse(header, "OnMouseDown", MouseButtons.Left, new Point(10, 10)));
            Point cursor = Mouse(header, "OnMouseMove", MouseButtons.Left, new Point(60, 40));
            // The window should keep the pressed client offset under the cursor: location equals
            // cursor screen point minus that offset.
            Assert.Equal(new Point(cursor.X - pressed.X, cursor.Y - pressed.Y), form.Location);

            Point moved = form.Location;
            // A move with no button held must leave the window where it is.
            Mouse(header, "OnMouseMove", MouseButtons.None, new Point(30, 30));
            Assert.Equal(moved, form.Location);
        });
    }
}
