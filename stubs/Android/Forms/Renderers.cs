// Stand-in of Xamarin.Forms.Platform.Android (the renderer side of Xamarin.Forms on Android) for
// TalmeDorUK.Droid: ExportRendererAttribute, the renderer base classes with the members TalmeDorUK.Droid overrides and calls
// (SetElement raises OnElementChanged and forwards the element's property changes, as on a phone),
// the concrete renderers TalmeDorUK.Droid derives from with the native control each makes, and the extensions
// ToAndroid, ToPixels and ToView.
using System;
using System.ComponentModel;
using AColor = global::Android.Graphics.Color;
using AContext = global::Android.Content.Context;
using AView = global::Android.Views.View;
using AViewGroup = global::Android.Views.ViewGroup;
using AWebView = global::Android.Webkit.WebView;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
        public ExportRendererAttribute(Type handler, Type target, Type[] supportedVisuals) : base(handler, target, supportedVisuals) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement) { }
    }

    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public class FormsViewGroup : AViewGroup
    {
        public FormsViewGroup(AContext context) : base(context) { }
    }

    public abstract class VisualElementRenderer<TElement> : FormsViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(AContext context) : base(context) { }

        public TElement Element { get; private set; }
        public AViewGroup ViewGroup => this;
        VisualElement IVisualElementRenderer.Element => Element;
        AView IVisualElementRenderer.View => this;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        /// <summary>Attaches the element: property changes go to OnElementPropertyChanged, then OnElementChanged runs.</summary>
        public void SetElement(TElement element)
        {
            var oldElement = Element;
            if (oldElement != null) oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null) element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null) Element.PropertyChanged -= OnElementPropertyChanged;
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(AContext context) : base(context) { }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }

        /// <summary>What the Forms renderers do first: make their native control when the element arrives.</summary>
        internal void EnsureControl(ElementChangedEventArgs<TView> e, Func<TNativeView> create)
        {
            if (e.NewElement != null && Control == null) SetNativeControl(create());
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(AContext context) : base(context) { }
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e) => EnsureControl(e, () => new global::Android.Widget.Button(Context));
    }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
    {
        public LabelRenderer(AContext context) : base(context) { }
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e) => EnsureControl(e, () => new global::Android.Widget.TextView(Context));
    }

    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>
    {
        public PickerRenderer(AContext context) : base(context) { }
        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e) => EnsureControl(e, () => new global::Android.Widget.EditText(Context));
    }

    public class SwitchRenderer : ViewRenderer<Switch, global::Android.Widget.Switch>
    {
        public SwitchRenderer(AContext context) : base(context) { }
        protected override void OnElementChanged(ElementChangedEventArgs<Switch> e) => EnsureControl(e, () => new global::Android.Widget.Switch(Context));
    }

    public class SliderRenderer : ViewRenderer<Slider, global::Android.Widget.SeekBar>
    {
        public SliderRenderer(AContext context) : base(context) { }
        protected override void OnElementChanged(ElementChangedEventArgs<Slider> e) => EnsureControl(e, () => new global::Android.Widget.SeekBar(Context));
    }

    public class ImageRenderer : ViewRenderer<Image, global::Android.Widget.ImageView>
    {
        public ImageRenderer(AContext context) : base(context) { }
        protected override void OnElementChanged(ElementChangedEventArgs<Image> e) => EnsureControl(e, () => new global::Android.Widget.ImageView(Context));
    }

    public class SearchBarRenderer : ViewRenderer<SearchBar, global::Android.Widget.SearchView>
    {
        public SearchBarRenderer(AContext context) : base(context) { }
        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e) => EnsureControl(e, () => new global::Android.Widget.SearchView(Context));
    }

    public abstract class TimePickerRendererBase<TControl> : ViewRenderer<TimePicker, TControl> where TControl : global::Android.Widget.EditText
    {
        protected TimePickerRendererBase(AContext context) : base(context) { }
    }

    public class TimePickerRenderer : TimePickerRendererBase<global::Android.Widget.EditText>
    {
        public TimePickerRenderer(AContext context) : base(context) { }
        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e) => EnsureControl(e, () => new global::Android.Widget.EditText(Context));
    }

    public class FormsEditTextBase : global::Android.Widget.EditText
    {
        public FormsEditTextBase(AContext context) : base(context) { }
    }

    public class FormsEditText : FormsEditTextBase
    {
        public FormsEditText(AContext context) : base(context) { }
    }

    public abstract class EditorRendererBase<TControl> : ViewRenderer<Editor, TControl> where TControl : AView
    {
        protected EditorRendererBase(AContext context) : base(context) { }
    }

    public class EditorRenderer : EditorRendererBase<FormsEditText>
    {
        public EditorRenderer(AContext context) : base(context) { }
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e) => EnsureControl(e, () => new FormsEditText(Context));
    }

    public abstract class EntryRendererBase<TControl> : ViewRenderer<Entry, TControl> where TControl : AView
    {
        protected EntryRendererBase(AContext context) : base(context) { }
    }

    public class EntryRenderer : EntryRendererBase<FormsEditText>
    {
        public EntryRenderer(AContext context) : base(context) { }
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e) => EnsureControl(e, () => new FormsEditText(Context));
    }

    public class FormsWebChromeClient : global::Android.Webkit.WebChromeClient { }

    public class WebViewRenderer : ViewRenderer<WebView, AWebView>
    {
        public WebViewRenderer(AContext context) : base(context) { }

        protected virtual FormsWebChromeClient GetFormsWebChromeClient() => new FormsWebChromeClient();

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            if (e.NewElement == null || Control != null) return;
            // Only the chrome client is set and nothing is loaded. The Xamarin.Forms renderer also
            // sets its web view client and loads the element's source.
            var webView = new AWebView(Context);
            webView.SetWebChromeClient(GetFormsWebChromeClient());
            SetNativeControl(webView);
        }
    }

    /// <summary>The scroll view renderer is itself the native scroll view (a NestedScrollView).</summary>
    public class ScrollViewRenderer : global::AndroidX.Core.Widget.NestedScrollView, IVisualElementRenderer
    {
        public ScrollViewRenderer(AContext context) : base(context) { }

        public VisualElement Element { get; private set; }
        AView IVisualElementRenderer.View => this;

        /// <summary>
        /// This SetElement does not subscribe to the element's property changes, unlike the
        /// Xamarin.Forms scroll view renderer, which follows them.
        /// </summary>
        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            Element = element;
            OnElementChanged(new VisualElementChangedEventArgs(oldElement, element));
        }

        protected virtual void OnElementChanged(VisualElementChangedEventArgs e) { }
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) =>
            new AColor((byte)(byte.MaxValue * self.R), (byte)(byte.MaxValue * self.G), (byte)(byte.MaxValue * self.B), (byte)(byte.MaxValue * self.A));
    }

    public static class ContextExtensions
    {
        public static float ToPixels(this AContext self, double dp) => (float)Math.Ceiling(dp * self.Resources.DisplayMetrics.Density);
    }

    public static class LayoutExtensions
    {
        /// <summary>A Forms view that stands for the native view.</summary>
        public static View ToView(this AView view) => new NativeViewWrapper(view);
    }

    public class NativeViewWrapper : View
    {
        /// <summary>
        /// The native view is dropped in this stub, unlike Xamarin.Forms, whose wrapper keeps it in
        /// its NativeView property.
        /// </summary>
        public NativeViewWrapper(AView nativeView) { }
    }
}
