/*
 * Saves a form's position, size and window state to a Preferences store when it closes, and
 * reapplies them when the persister is built. The constructor hooks the form's move, resize and
 * closing events, then restores at once. The move and resize handlers cache bounds only in the
 * normal state, and closing writes those cached values back as strings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using MelnoZa.Common;
class WindowStatePersister
{
    static class PreferenceKeys
    {
        public const string XKey = "x";
        public const string YKey = "y";
        public const string WidthKey = "width";
        public const string HeightKey = "height";
        public const string WindowStateKey = "windowstate";
    }

    private readonly Form _form;
    private readonly Preferences _dictionary;
    private Point _location = new Point();
    private Size _size = new Size();

    public WindowStatePersister(Form form, Preferences dictionary)
    {
        _form = form;
        
        _form.LocationChanged += FormLocationChanged;
        _form.Resize += FormResize;
        _form.Closing += FormClosing;
        
        _dictionary = dictionary;
        
        RestoreWindow();
    }

    private void FormLocationChanged(object sender, EventArgs e)
    {
        // Skipping the maximized and minimized states keeps the normal bounds, so closing while
        // maximized still saves the size to return to.
        if(_form.WindowState == FormWindowState.Normal)
        {
            _location = _form.Bounds.Location;
        }
    }
    
    private void FormResize(object sender, EventArgs e)
    {
        if(_form.WindowState == FormWindowState.Normal)
        {
            _size = _form.Bounds.Size;
        }
    }

    private void FormClosing(object sender, CancelEventArgs e)
    {
        // The state is stored as its integer value, which RestoreWindow casts back.
        _dictionary["windowstate"] = ((int)_form.WindowState).ToString();
        _dictionary["x"] = _location.X.ToString();
        _dictionary["y"] = _location.Y.ToString();
        _dictionary["width"] = _size.Width.ToString();
        _dictionary["height"] = _size.Height.ToString();
    }

    private int GetValue(string key, int defaultValue)
    {
        return Convert.ToInt32(_dictionary.GetValue(key, defaultValue.ToString()));
    }

    void RestoreWindow()
    {
        // The window state key marks that values were saved before; without it the form keeps its
        // own bounds.
        if (_dictionary.ContainsKey("windowstate"))
        {
            Rectangle bounds = _form.Bounds;
            bounds.X = GetValue("x", bounds.X);
            bounds.Y = GetValue("y", bounds.Y);

            int width = GetValue("width", bounds.Width);
            // A saved width of zero or less is ignored.
            if (width > 0)
                bounds.Width = width;

            int height = GetValue("height", bounds.Height);
            if (height > 0)
                bounds.Height = height;

            _form.StartPosition = FormStartPosition.Manual;
            Rectangle desktop = Screen.FromPoint(new Point(bounds.X, bounds.Y)).WorkingArea;
            // The saved bounds are applied only if they overlap the working area of the screen at
            // the saved top-left corner.
            if (desktop.IntersectsWith(bounds))
            {
                _form.Location = bounds.Location;
                _form.Size = bounds.Size;
            }

            FormWindowState windowState = (FormWindowState)GetValue("windowstate", 0);
            // A form saved while minimized comes back in the normal state.
            if (windowState == FormWindowState.Minimized)
                windowState = FormWindowState.Normal;

            _form.WindowState = windowState;

            // Seeding the cache means closing without a move or resize writes these values back
            // rather than zeros.
            _location = bounds.Location;
            _size = bounds.Size;
        }
    }
}
