// Stand-in of Mono.Android's Android.Views (+ .InputMethods) and Android.Util for TalmeDorUK.Droid: views keep
// the state the app sets and reads back (text, padding, visibility, children and their ids),
// the window keeps its flags, and the display has the metrics of a 1080x2340 phone. Drawing does
// nothing.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public Android.Content.Res.Resources Resources => Context.Resources;
        public int Id { get; set; }
        public Drawable Background { get; set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public int Width { get; protected set; }
        public int Height { get; protected set; }
        public ViewStates Visibility { get; set; } = ViewStates.Visible;
        public IViewParent Parent { get; internal set; }
        public IBinder WindowToken { get; internal set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public bool Enabled { get; set; } = true;
        public bool LongClickable { get; set; } = true;
        public bool HorizontalScrollBarEnabled { get; set; } = true;
        public bool FilterTouchesWhenObscured { get; set; }

        public event EventHandler Click;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        internal IOnTouchListener TouchListener { get; private set; }

        public void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); }
        public void SetBackground(Drawable background) { Background = background; }
        public void SetBackgroundDrawable(Drawable background) { Background = background; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom;
        }

        /// <summary>
        /// Start always maps to left and end to right here, unlike Android, which swaps them for a
        /// right-to-left layout direction.
        /// </summary>
        public void SetPaddingRelative(int start, int top, int end, int bottom) => SetPadding(start, top, end, bottom);

        public void SetOnTouchListener(IOnTouchListener listener) { TouchListener = listener; }

        /// <summary>The view, or the first of its descendants, with the id; null when none has it.</summary>
        public View FindViewById(int id) => FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => FindViewTraversal(id) as T;
        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        /// <summary>
        /// Does nothing in this stub, unlike Android, which drops the view's focus and raises its
        /// focus change.
        /// </summary>
        public void ClearFocus() { }
        public void Invalidate() { }
        public void PostInvalidate() { }
        public void InvalidateDrawable(Drawable drawable) { }
        public void SetWillNotDraw(bool willNotDraw) { }
        /// <summary>
        /// Only OnDraw runs here, unlike Android, whose draw also paints the background and the
        /// children.
        /// </summary>
        public virtual void Draw(Canvas canvas) { OnDraw(canvas); }
        protected virtual void OnDraw(Canvas canvas) { }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }

        public interface IOnTouchListener : IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }
    }

    public interface IViewParent : IJavaObject
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => _children.Count;
        public DescendantFocusability DescendantFocusability { get; set; }

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        /// <summary>
        /// No check is made that the child already has a parent, unlike Android, which throws an
        /// IllegalStateException in that case.
        /// </summary>
        public void AddView(View child)
        {
            _children.Add(child);
            child.Parent = this;
        }

        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }

        protected virtual void DispatchDraw(Canvas canvas) { }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null) return found;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum DescendantFocusability { BeforeDescendants = 0x20000, AfterDescendants = 0x40000, BlockDescendants = 0x60000 }

    [Flags]
    public enum GravityFlags
    {
        CenterHorizontal = 0x1,
        Left = 0x3,
        CenterVertical = 0x10,
        Center = 0x11,
        Start = 0x800003,
        End = 0x800005,
    }

    [Flags]
    public enum WindowManagerFlags { Secure = 0x2000 }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public WindowManagerFlags Flags { get; set; }
    }

    /// <summary>The activity's window: its flags (FLAG_SECURE for one) and its root view.</summary>
    public class Window : Java.Lang.Object
    {
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();
        public Android.Widget.FrameLayout DecorView { get; } = new Android.Widget.FrameLayout(Android.App.Application.Context) { WindowToken = new WindowTokenBinder() };

        /// <summary>
        /// The colour is ignored in this stub, unlike Android, which applies it to the status bar.
        /// </summary>
        public void SetStatusBarColor(Color color) { }
        public void ClearFlags(WindowManagerFlags flags) { Attributes.Flags &= ~flags; }
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) { Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask); }

        private sealed class WindowTokenBinder : Java.Lang.Object, IBinder { }
    }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    public class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        /// <summary>
        /// Always gives the fixed metrics from Phone(), unlike Android, which reports the real
        /// display.
        /// </summary>
        public void GetMetrics(Android.Util.DisplayMetrics outMetrics) => outMetrics.SetTo(Android.Util.DisplayMetrics.Phone());
    }

    /// <summary>Layouts are compiled into the app on a phone; here an inflated layout is an empty frame.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context _context;

        public LayoutInflater(Context context) { _context = context; }

        /// <summary>
        /// The resource id is ignored and an empty frame is returned. With attachToRoot true and a
        /// root given, Android returns the root, not the inflated view.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = new Android.Widget.FrameLayout(_context);
            if (attachToRoot) root?.AddView(view);
            return view;
        }
    }

    public enum Keycode { Back = 4, VolumeUp = 24, VolumeDown = 25 }

    public class KeyEvent : Java.Lang.Object { }

    [Flags]
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2 }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; set; }
        public MotionEventActions ActionMasked => Action & (MotionEventActions)0xFF;
    }

    public interface IMenu : IJavaObject { }

    public interface IMenuItem : IJavaObject { }

    public abstract class ActionMode : Java.Lang.Object
    {
        public interface ICallback : IJavaObject
        {
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);
            bool OnCreateActionMode(ActionMode mode, IMenu menu);
            void OnDestroyActionMode(ActionMode mode);
            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    public enum ImeAction { None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }

    /// <summary>The soft keyboard: hiding it succeeds for a window that is attached.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public static InputMethodManager FromContext(Context context) => (InputMethodManager)context.GetSystemService(Context.InputMethodService);

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
    }
}

namespace Android.Util
{
    public interface IAttributeSet : IJavaObject { }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }

    /// <summary>Screen size and density; Phone() is the 1080x2340 display of the phone this stands for.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
        public float ScaledDensity { get; set; }
        public float Xdpi { get; set; }
        public float Ydpi { get; set; }

        internal static DisplayMetrics Phone() => new DisplayMetrics { WidthPixels = 1080, HeightPixels = 2340, Density = 2.75f, ScaledDensity = 2.75f, Xdpi = 400, Ydpi = 400 };

        internal void SetTo(DisplayMetrics o)
        {
            WidthPixels = o.WidthPixels; HeightPixels = o.HeightPixels; Density = o.Density;
            ScaledDensity = o.ScaledDensity; Xdpi = o.Xdpi; Ydpi = o.Ydpi;
        }
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                default: return value;
            }
        }
    }

    public static class Log
    {
        /// <summary>
        /// Writes to System.Diagnostics.Trace and returns 0, unlike Android, which writes to logcat
        /// and returns the number of bytes written.
        /// </summary>
        public static int Warn(string tag, Java.Lang.Throwable tr)
        {
            System.Diagnostics.Trace.WriteLine($"W/{tag}: {tr}");
            return 0;
        }
    }
}
