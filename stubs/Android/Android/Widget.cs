// Stand-in of Mono.Android's Android.Widget, Android.Text (+ .Method) and Android.Webkit for TalmeDorUK.Droid:
// the native widgets keep the text, checked state, values and settings the app sets and reads,
// raise their change events as Android does, and contain the child views Android builds for them
// (a number picker's edit text, a search view's plate, text and icons). A web view loads a url
// through its client; MimeTypeMap answers the common file types. Colours and fonts draw nothing.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public class TextView : View
    {
        private string _text = string.Empty;

        public TextView(Context context) : base(context) { }
        /// <summary>
        /// The attribute set and style arguments are ignored here, unlike Android, where the XML
        /// attributes and default style set the view's text, colours and layout.
        /// </summary>
        public TextView(Context context, IAttributeSet attrs) : base(context) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }

        /// <summary>Setting the text raises TextChanged, as Android's text watchers see it.</summary>
        public string Text
        {
            get => _text;
            set
            {
                _text = value ?? string.Empty;
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }

        public string Hint { get; set; }
        public GravityFlags Gravity { get; set; }
        public PaintFlags PaintFlags { get; set; }
        public ActionMode.ICallback CustomSelectionActionModeCallback { get; set; }
        public ITransformationMethod TransformationMethod { get; set; }
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public InputTypes InputType { get; set; }
        public IKeyListener KeyListener { get; set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public void SetTextColor(Color color) { }
        public void SetTextColor(ColorStateList colors) { }
        public void SetHintTextColor(Color color) { }
        public void SetTextSize(ComplexUnitType unit, float size) { }
        public void SetImeActionLabel(string label, ImeAction actionId) { }
        /// <summary>
        /// Nothing changes in this stub, unlike Android, where single-line mode also updates the
        /// input type and transformation method.
        /// </summary>
        public void SetSingleLine(bool singleLine) { }
        public void SetTypeface(Typeface tf, TypefaceStyle style) { }
        public void SetAllCaps(bool allCaps) { }
        /// <summary>
        /// The raw input type is dropped in this stub, unlike Android, where InputType then returns
        /// it.
        /// </summary>
        public void SetRawInputType(InputTypes type) { }
        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class CompoundButton : Button
    {
        private bool _checked;

        public CompoundButton(Context context) : base(context) { }
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        /// <summary>A change of state raises CheckedChange, as Android's listener sees it.</summary>
        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public Drawable ButtonDrawable { get; private set; }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void SetButtonDrawable(Drawable drawable)
        {
            if (PeerReleased) throw new ObjectDisposedException(GetType().FullName);
            ButtonDrawable = drawable;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }

        public Drawable TrackDrawable { get; } = new GradientDrawable();
        public Drawable ThumbDrawable { get; } = new GradientDrawable();
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public Drawable Drawable { get; private set; }

        public void SetImageDrawable(Drawable drawable) { Drawable = drawable; }
        public void SetImageBitmap(Bitmap bm) { Drawable = new BitmapDrawable(bm); }
        public void SetColorFilter(ColorFilter cf) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
    }

    /// <summary>A search view with the children Android builds in it, found by their framework ids.</summary>
    public class SearchView : LinearLayout
    {
        public SearchView(Context context) : base(context)
        {
            var plate = new LinearLayout(context) { Id = Resources.FrameworkId("android:id/search_plate") };
            plate.AddView(new EditText(context) { Id = Resources.FrameworkId("android:id/search_src_text") });
            plate.AddView(new ImageView(context) { Id = Resources.FrameworkId("android:id/search_close_btn") });
            AddView(new ImageView(context) { Id = Resources.FrameworkId("android:id/search_mag_icon") });
            AddView(plate);
        }
    }

    /// <summary>A number wheel: its range and value, and the edit text and wheel paint Android draws it with.</summary>
    public class NumberPicker : LinearLayout
    {
        private readonly Paint mSelectorWheelPaint = new Paint();
        private string[] _displayedValues;

        public NumberPicker(Context context) : base(context) { AddView(new EditText(context)); }

        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        /// <summary>
        /// The value is stored as given in this stub, unlike Android, where it is kept within
        /// MinValue and MaxValue (or wrapped).
        /// </summary>
        public int Value { get; set; }

        public event EventHandler<ValueChangeEventArgs> ValueChanged;

        public void SetDisplayedValues(string[] displayedValues) { _displayedValues = displayedValues; }

        public class ValueChangeEventArgs : EventArgs
        {
            public ValueChangeEventArgs(int newVal) { NewVal = newVal; }
            public int NewVal { get; }
        }
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }

        /// <summary>
        /// These bounds are only stored and do not constrain DateTime here, unlike Android, where
        /// the shown date is kept inside the minimum and maximum.
        /// </summary>
        public long MinDate { get; set; }
        public long MaxDate { get; set; }
        public DateTime DateTime { get; set; }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }

        public ColorStateList ProgressTintList { get; set; }
        public PorterDuff.Mode ProgressTintMode { get; set; }
        public ColorStateList ProgressBackgroundTintList { get; set; }
        public PorterDuff.Mode ProgressBackgroundTintMode { get; set; }
    }

    public class AbsSeekBar : ProgressBar
    {
        public AbsSeekBar(Context context) : base(context) { }

        public Drawable Thumb { get; private set; } = new GradientDrawable();

        public void SetThumb(Drawable thumb) { Thumb = thumb; }
    }

    public class SeekBar : AbsSeekBar
    {
        public SeekBar(Context context) : base(context) { }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast();

        /// <summary>
        /// Nothing is displayed in this stub, and MakeText ignores its arguments, unlike Android,
        /// which shows the text for the given duration.
        /// </summary>
        public void Show() { }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes { ClassNumber = 0x2, NumberFlagDecimal = 0x2000, TextFlagNoSuggestions = 0x80000 }

    /// <summary>
    /// These arguments carry nothing in this stub, unlike Xamarin's, which give the text, start and
    /// before and after counts.
    /// </summary>
    public class TextChangedEventArgs : EventArgs { }

    public static class TextUtils
    {
        public sealed class TruncateAt : Java.Lang.Object
        {
            private TruncateAt() { }
            public static readonly TruncateAt End = new TruncateAt();
        }
    }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod : IJavaObject { }

    public interface IKeyListener : IJavaObject { }

    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod { }
}

namespace Android.Webkit
{
    public class WebView : ViewGroup
    {
        private WebViewClient _client = new WebViewClient();

        public WebView(Context context) : base(context) { }

        public int ContentHeight { get; private set; }
        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        internal WebChromeClient ChromeClient { get; private set; }

        public void SetWebViewClient(WebViewClient client) { _client = client; }
        public void SetWebChromeClient(WebChromeClient client) { ChromeClient = client; }

        /// <summary>Loads the url: the client hears the page start and finish, as on a phone.</summary>
        public void LoadUrl(string url)
        {
            // Nothing is fetched in this stub: the client hears start and finish at once, inside
            // the call, and ContentHeight stays 0, unlike Android, which loads asynchronously.
            Url = url;
            _client.OnPageStarted(this, url, null);
            _client.OnPageFinished(this, url);
        }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }

        /// <summary>As on Android, a page with a certificate error is not loaded.</summary>
        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error) => handler.Cancel();
    }

    public class SslErrorHandler : Java.Lang.Object
    {
        public void Cancel() { }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnShowCustomView(View view, ICustomViewCallback callback) { }
        public virtual void OnHideCustomView() { }

        public interface ICustomViewCallback : IJavaObject { }
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool PluginsEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool LoadsImagesAutomatically { get; set; } = true;
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public bool AllowFileAccess { get; set; } = true;
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
    }

    /// <summary>File extensions of urls and the MIME types of the common document and media files.</summary>
    public class MimeTypeMap : Java.Lang.Object
    {
        private static readonly Dictionary<string, string> Types = new Dictionary<string, string>
        {
            ["pdf"] = "application/pdf", ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["png"] = "image/png",
            ["gif"] = "image/gif", ["bmp"] = "image/bmp", ["webp"] = "image/webp", ["txt"] = "text/plain",
            ["html"] = "text/html", ["htm"] = "text/html", ["mp4"] = "video/mp4", ["mp3"] = "audio/mpeg",
            ["doc"] = "application/msword", ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ["xls"] = "application/vnd.ms-excel", ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            ["ppt"] = "application/vnd.ms-powerpoint", ["pptx"] = "application/vnd.openxmlformats-officedocument.presentationml.presentation",
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        /// <summary>The extension after the last dot of the url's last path segment, without query or fragment; "" when none.</summary>
        public static string GetFileExtensionFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return string.Empty;
            int end = url.IndexOfAny(new[] { '?', '#' });
            if (end >= 0) url = url.Substring(0, end);
            // Any characters in the file name are accepted in this stub, e.g. "a b.pdf" gives
            // "pdf", unlike Android, which returns an empty string for names with characters such
            // as spaces.
            var name = url.Substring(url.LastIndexOf('/') + 1);
            int dot = name.LastIndexOf('.');
            return dot >= 0 ? name.Substring(dot + 1) : string.Empty;
        }

        public string GetMimeTypeFromExtension(string extension) =>
            extension != null && Types.TryGetValue(extension, out var type) ? type : null;
    }
}
