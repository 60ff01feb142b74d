// Part of the start program (stubs/Android/Start), no Android type: what the phone's screen does
// for Xamarin.Forms, as text. It finds the visible pages (through navigation, tabbed, carousel and
// flyout pages, pages kept in a page's InternalChildren, the modal stack and the popup stack), gives
// them a phone-sized layout, sends Appearing/Disappearing as pages come and go and as the activity
// pauses and resumes, and writes them as lines: texts, and the controls a person can use, numbered,
// which the commands then act on through the controls themselves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Stubs.Android.Start
{
    public sealed class Screen
    {
        /// <summary>The window of the phone in device-independent units (1080x2340 at density 2.75).</summary>
        public static readonly Rectangle Window = new Rectangle(0, 0, 1080 / PhoneDeviceInfo.Density, 2340 / PhoneDeviceInfo.Density);

        private readonly List<object> _targets = new List<object>();
        private readonly HashSet<Page> _shown = new HashSet<Page>();
        private readonly HashSet<Cell> _cellsShown = new HashSet<Cell>();
        private Application _app;
        private int _quietDepth;

        public Screen(Dialogs dialogs)
        {
            Dialogs = dialogs;
            FormsAppCompatActivity.PagesShown += OnActivityShown;
        }

        public Dialogs Dialogs { get; }

        #region Pages on screen

        /// <summary>The page that fills the window: the top modal page, else the main page.</summary>
        public static Page RootPage
        {
            get
            {
                var main = Application.Current?.MainPage;
                var modal = main?.Navigation.ModalStack;
                return modal != null && modal.Count > 0 ? modal[modal.Count - 1] : main;
            }
        }

        /// <summary>
        /// Gives the visible pages a platform and a layout, and sends Appearing to the pages that came
        /// on screen and Disappearing to those that left; true when any page came or went.
        /// </summary>
        public bool Update()
        {
            if (Application.Current != null && Application.Current != _app)
            {
                // A scroll view gets its renderer as it enters the app's pages, before it is drawn.
                _app = Application.Current;
                _app.DescendantAdded += (sender, e) => { if (e.Element is ScrollView scroll) AnswerScrolls(scroll); };
            }
            var visible = VisiblePages();
            foreach (var page in visible)
            {
                EnablePlatform(page);
                if (!(page.Parent is Page) && page.Bounds.Size != Window.Size) page.Layout(Window);
            }
            var gone = _shown.Where(p => !visible.Contains(p)).ToList();
            var come = visible.Where(p => !_shown.Contains(p)).ToList();
            foreach (var page in gone) { _shown.Remove(page); page.SendDisappearing(); }
            // A page added inside another is laid out by it, as its renderer's layout pass does.
            foreach (var parent in come.Select(p => p.Parent).OfType<Page>().Distinct().ToList()) parent.ForceLayout();
            foreach (var page in come) { _shown.Add(page); page.SendAppearing(); }
            return gone.Count + come.Count > 0;
        }

        /// <summary>The activity paused (false): the pages on screen disappear, inner first; it resumed (true): those still there appear again.</summary>
        private void OnActivityShown(bool resumed)
        {
            var pages = VisiblePages().Where(_shown.Contains).ToList();
            if (resumed) pages.ForEach(page => page.SendAppearing());
            else Enumerable.Reverse(pages).ToList().ForEach(page => page.SendDisappearing());
        }

        /// <summary>The pages on screen: the root page's, then the popups', outer first.</summary>
        private static List<Page> VisiblePages()
        {
            var visible = new List<Page>();
            var root = RootPage;
            if (root != null) CollectPages(root, visible);
            foreach (var popup in PopupNavigation.PopupStack) CollectPages(popup, visible);
            return visible;
        }

        /// <summary>The visible pages under page, outer first (what Android attaches renderers for).</summary>
        private static void CollectPages(Page page, List<Page> pages)
        {
            pages.Add(page);
            switch (page)
            {
                case NavigationPage navigation:
                    if (navigation.CurrentPage != null) CollectPages(navigation.CurrentPage, pages);
                    return;
                case FlyoutPage flyout:
                    if (flyout.Flyout != null) CollectPages(flyout.Flyout, pages);
                    if (flyout.Detail != null) CollectPages(flyout.Detail, pages);
                    return;
                case TabbedPage tabbed:
                    if (tabbed.CurrentPage != null) CollectPages(tabbed.CurrentPage, pages);
                    return;
                case CarouselPage carousel:
                    if (carousel.CurrentPage != null) CollectPages(carousel.CurrentPage, pages);
                    return;
            }
            foreach (var child in page.InternalChildren.OfType<Page>()) CollectPages(child, pages);
        }

        /// <summary>Gives the element and everything in it a (text) renderer and marks it as having a native view, as Android's renderers do.</summary>
        private static void EnablePlatform(Element element)
        {
            if (element is ScrollView scroll) AnswerScrolls(scroll);
            if (element is VisualElement visual)
            {
                // On Android, each visual element on screen gets an IVisualElementRenderer with a
                // native view. Here the renderer slot holds the string "Screen" unless
                // NativeRenderer made a renderer, and only a direct subclass of View can get a
                // real one.
                if (Platform.GetRenderer(visual) == null) Platform.SetRenderer(visual, NativeRenderer(visual) ?? (object)nameof(Screen));
                if (!visual.IsPlatformEnabled) visual.IsPlatformEnabled = true;
            }
            foreach (var child in element.LogicalChildren.ToList()) EnablePlatform(child);
        }

        /// <summary>A plain View of the app (a native surface such as a video view, which text cannot show) gets the renderer the app exports for it, made as Android makes it.</summary>
        private static object NativeRenderer(VisualElement visual)
        {
            var type = visual.GetType().BaseType == typeof(View) ? Registrar.Registered.GetHandlerType(visual.GetType()) : null;
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type)) return null;
            try
            {
                var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity);
                renderer.SetElement(visual);
                return renderer;
            }
            catch (Exception ex)
            {
                // A renderer that throws would crash the app on a phone.
                lock (Stubs.Android.MainLooper.Current.Crashes) Stubs.Android.MainLooper.Current.Crashes.Add(ex is TargetInvocationException { InnerException: { } inner } ? inner : ex);
                return null;
            }
        }

        /// <summary>What a scroll view's renderer does for ScrollToAsync: it moves to the asked place and reports the scroll finished.</summary>
        private static void AnswerScrolls(ScrollView scroll)
        {
            var controller = (IScrollViewController)scroll;
            controller.ScrollToRequested -= OnScrollToRequested;
            controller.ScrollToRequested += OnScrollToRequested;
        }

        private static void OnScrollToRequested(object sender, ScrollToRequestedEventArgs e)
        {
            var controller = (IScrollViewController)sender;
            var point = e.Mode == ScrollToMode.Position ? new Point(e.ScrollX, e.ScrollY) : controller.GetScrollPositionForElement((VisualElement)e.Element, e.Position);
            // The view jumps straight to the asked point and ShouldAnimate is ignored, unlike
            // Android's scroll view renderer, which animates the move when asked to. Only negative
            // offsets are clamped here, so a point past the end of the content is kept as given.
            controller.SetScrolledPosition(Math.Max(0, point.X), Math.Max(0, point.Y));
            controller.SendScrollFinished();
        }

        #endregion

        #region Drawing

        /// <summary>Writes the screen, top to bottom as laid out; the numbers it gives the controls are those the commands take.</summary>
        public string Render()
        {
            _targets.Clear();
            _lines.Clear();
            var root = RootPage;
            if (root == null) return "(no page)\n";

            var popups = PopupNavigation.PopupStack;
            var pages = new List<Page>();
            CollectPages(root, pages);
            var names = pages.Where(p => p.GetType() != typeof(ContentPage)).Select(p => p.GetType().Name).DefaultIfEmpty(root.GetType().Name);
            var title = pages.AsEnumerable().Reverse().Select(p => p.Title).FirstOrDefault(t => !string.IsNullOrWhiteSpace(t));
            Line($"=== {string.Join(" > ", names)}" + (title != null ? $": {title}" : string.Empty) + " ===");
            if (popups.Count > 0)
            {
                Line("(covered by a popup)");
                Line($"--- popup {popups[popups.Count - 1].GetType().Name} ---");
            }
            int start = _lines.Count;
            (_y, _clipTop, _clipBottom) = (0, 0, double.MaxValue);
            // With a popup open, only the topmost popup is written. The page under it, which a
            // phone still shows behind a see-through popup, appears only in the heading line.
            DrawPage(popups.Count > 0 ? popups[popups.Count - 1] : root);
            var drawn = _lines.Skip(start).OrderBy(l => l.Y).ToList();
            _lines.RemoveRange(start, drawn.Count);
            _lines.AddRange(drawn);
            _y = 0;
            if (Acr.UserDialogs.UserDialogs.Showing != null) Line($"*** Loading {Acr.UserDialogs.UserDialogs.Showing.Title} ***".Replace("  ", " "));
            Dialogs.Draw(Line);

            var text = new StringBuilder();
            foreach (var line in _lines)
            {
                var parts = line.Text.Split('\u0001');
                text.Append(new string(' ', line.Indent * 2)).Append(parts[0]);
                for (int i = 1; i < parts.Length; i++) text.Append($"[{Target(line.Targets[i - 1])}]").Append(parts[i]);
                text.Append('\n');
            }
            return text.ToString();
        }

        private sealed class ScreenLine
        {
            public double Y;
            public int Indent;
            public string Text;
            public List<object> Targets;
        }

        private readonly List<ScreenLine> _lines = new List<ScreenLine>();
        private readonly List<object> _pending = new List<object>();
        private int _indent;
        private int _cellDepth;
        private double _y;
        private double _clipTop;
        private double _clipBottom = double.MaxValue;

        /// <summary>A place for a control's number in a line: the control gets its number when the screen is written.</summary>
        private string TargetMark(object target)
        {
            _pending.Add(target);
            return "\u0001";
        }

        private void Line(string text)
        {
            _lines.Add(new ScreenLine { Y = _y, Indent = _indent, Text = text, Targets = _pending.ToList() });
            _pending.Clear();
        }

        /// <summary>Where the element is on screen (top), from its laid-out bounds.</summary>
        private static double Top(VisualElement element)
        {
            double y = 0;
            for (Element e = element; e is VisualElement visual; e = e.Parent) y += visual.Y + visual.TranslationY;
            return y;
        }

        private int Target(object target)
        {
            _targets.Add(target);
            return _targets.Count;
        }

        public object TargetOf(int number) => number >= 1 && number <= _targets.Count ? _targets[number - 1] : null;

        private void DrawPage(Page page)
        {
            foreach (var item in page.ToolbarItems) Line($"{TargetMark(item)} toolbar: {item.Text}");
            switch (page)
            {
                case NavigationPage navigation:
                    if (navigation.StackDepth > 1) Line("(back: goes to the page before)");
                    if (navigation.CurrentPage != null) DrawPage(navigation.CurrentPage);
                    return;
                case FlyoutPage flyout:
                    if (flyout.IsPresented && flyout.Flyout != null) { Line("(menu open)"); DrawPage(flyout.Flyout); }
                    else if (flyout.Detail != null) DrawPage(flyout.Detail);
                    return;
                case TabbedPage tabbed:
                    Line("tabs: " + string.Join(" | ", tabbed.Children.Select(c => $"{TargetMark(new TabTarget(tabbed, c))} {c.Title}{(c == tabbed.CurrentPage ? "*" : string.Empty)}")));
                    if (tabbed.CurrentPage != null) DrawPage(tabbed.CurrentPage);
                    return;
                case CarouselPage carousel:
                    Line($"(page {carousel.Children.IndexOf(carousel.CurrentPage) + 1} of {carousel.Children.Count})");
                    if (carousel.CurrentPage != null) DrawPage(carousel.CurrentPage);
                    return;
            }
            foreach (var child in page.LogicalChildren) DrawElement(child);
        }

        private void DrawElement(Element element)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0)) return;
            var (y, clipTop, clipBottom) = (_y, _clipTop, _clipBottom);
            if (_cellDepth == 0 && element is VisualElement placed && placed.Width > 0 && placed.Height > 0)
            {
                // What a scroll view holds stays inside it on screen, however far down it is laid out.
                _y = Math.Min(Math.Max(Top(placed), _clipTop), _clipBottom);
                if (element is ScrollView) (_clipTop, _clipBottom) = (_y, Math.Min(_clipBottom, _y + placed.Height - 0.01));
            }
            DrawElementAt(element);
            (_y, _clipTop, _clipBottom) = (y, clipTop, clipBottom);
        }

        /// <summary>Disabled, or inside a disabled view: Android's renderer of a disabled view takes its children's touches.</summary>
        public static bool Disabled(Element element)
        {
            for (var e = element; e != null; e = e.Parent) if (e is VisualElement visual && !visual.IsEnabled) return true;
            return false;
        }

        private void DrawElementAt(Element element)
        {
            if (element is Page page) { DrawPage(page); return; }
            var disabled = Disabled(element) ? " (disabled)" : string.Empty;

            if (element is View view && !(element is Button) && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                Line($"{TargetMark(view)} {Summary(view)}{disabled}");
                _quietDepth++;
                foreach (var child in Children(view)) DrawElement(child);
                _quietDepth--;
                return;
            }

            switch (element)
            {
                case Label label:
                    DrawLabel(label);
                    return;
                case Button button:
                    Line($"{TargetMark(button)} [ {(!string.IsNullOrEmpty(button.Text) ? button.Text : $"<{ImageOf(button, button.ImageSource) ?? button.CommandParameter}>")} ]{disabled}");
                    return;
                case ImageButton imageButton:
                    Line($"{TargetMark(imageButton)} [ <{ImageOf(imageButton, imageButton.Source)}> ]{disabled}");
                    return;
                case Entry entry:
                    var value = entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : entry.Text;
                    Line($"{TargetMark(entry)} entry{Quote(entry.Placeholder)}: {Value(value)}{disabled}");
                    return;
                case Editor editor:
                    Line($"{TargetMark(editor)} text box{Quote(editor.Placeholder)}: {Value(editor.Text)}{disabled}");
                    return;
                case SearchBar search:
                    Line($"{TargetMark(search)} search{Quote(search.Placeholder)}: {Value(search.Text)}{disabled}");
                    return;
                case Picker picker:
                    Line($"{TargetMark(picker)} picker{Quote(picker.Title)}: {Value(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null)}{disabled}  " + Choices(picker.Items));
                    return;
                case DatePicker date:
                    Line($"{TargetMark(date)} date: {date.Date:yyyy-MM-dd}{disabled}");
                    return;
                case TimePicker time:
                    Line($"{TargetMark(time)} time: {time.Time:hh\\:mm}{disabled}");
                    return;
                case Switch toggle:
                    Line($"{TargetMark(toggle)} switch: {(toggle.IsToggled ? "on" : "off")}{disabled}");
                    return;
                case CheckBox check:
                    Line($"{TargetMark(check)} [{(check.IsChecked ? "x" : " ")}]{disabled}");
                    return;
                case RadioButton radio:
                    Line($"{TargetMark(radio)} ({(radio.IsChecked ? "o" : " ")}) {radio.Content}{disabled}");
                    return;
                case Slider slider:
                    if (_quietDepth == 0) Line($"slider: {slider.Value:0.##} ({slider.Minimum:0.##}-{slider.Maximum:0.##})");
                    return;
                case ProgressBar progress:
                    if (_quietDepth == 0) Line($"progress: {progress.Progress:P0}");
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning && _quietDepth == 0) Line("(working...)");
                    return;
                case WebView web:
                    if (_quietDepth == 0) Line(web.Source is HtmlWebViewSource html ? "(web page) " + System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(html.Html ?? string.Empty, "<[^>]*>", " ")).Trim() : $"(web page: {Describe(web.Source)})");
                    return;
                case ListView list:
                    DrawList(list);
                    return;
            }

            if (DrawCustom(element as View, disabled)) return;
            foreach (var child in Children(element)) DrawElement(child);
        }

        /// <summary>An element's children in screen order: a Grid's by row, then column (else as added).</summary>
        private static IEnumerable<Element> Children(Element element) => element is Grid ? element.LogicalChildren.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn) : element.LogicalChildren;

        /// <summary>
        /// Controls of the app drawn natively by their renderers: a view with a bool Checked is a
        /// check box or radio button; one with ItemsSource and SelectedItem is a wheel to pick from.
        /// </summary>
        private bool DrawCustom(View view, string disabled)
        {
            if (view == null || view is Layout || view.LogicalChildren.Any()) return false;
            var type = view.GetType();
            var text = Property(view, "Text")?.GetValue(view) as string;
            var check = Property(view, "Checked");
            if (check?.PropertyType == typeof(bool) && check.CanWrite)
            {
                var mark = type.Name.Contains("Radio") ? ((bool)check.GetValue(view) ? "(o)" : "( )") : ((bool)check.GetValue(view) ? "[x]" : "[ ]");
                Line($"{TargetMark(view)} {mark} {text}{disabled}");
                return true;
            }
            if (Property(view, "ItemsSource")?.GetValue(view) is IList items && Property(view, "SelectedItem") != null)
            {
                Line($"{TargetMark(view)} wheel: {Value(Property(view, "SelectedItem").GetValue(view)?.ToString())}{disabled}  " + Choices(items.Cast<object>().Select(i => i?.ToString())));
                return true;
            }
            if (text != null)
            {
                if (_quietDepth == 0 && !string.IsNullOrWhiteSpace(text)) Line(text);
                return true;
            }
            return false;
        }

        private void DrawLabel(Label label)
        {
            var spans = label.FormattedText?.Spans;
            if (spans != null && spans.Any(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
            {
                foreach (var span in spans)
                {
                    if (span.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) Line($"{TargetMark(new SpanTarget(label, span))} {span.Text}");
                    else if (_quietDepth == 0 && !string.IsNullOrWhiteSpace(span.Text)) Line(span.Text.Trim());
                }
                return;
            }
            var text = TextOf(label);
            if (_quietDepth == 0 && !string.IsNullOrWhiteSpace(text)) Line(text.Trim());
        }

        private void DrawList(ListView list)
        {
            if (list.Header is View header) DrawElement(header);
            else if (list.Header is string headerText && _quietDepth == 0) Line(headerText);
            var items = list.TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < items.Count; g++)
                {
                    var group = (TemplatedItemsList<ItemsView<Cell>, Cell>)((ITemplatedItemsList<Cell>)items).GetGroup(g);
                    // A group header with a title that the app made tappable (a tap gesture on its view) is numbered like any tappable view.
                    var headerView = (group.HeaderContent as ViewCell)?.View;
                    var headerText = CellText(group.HeaderContent);
                    bool tappable = headerView != null && !headerText.StartsWith("<") && headerView.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
                    Line((tappable ? TargetMark(headerView) + " " : string.Empty) + $"-- {headerText} --");
                    for (int i = 0; i < group.Count; i++) DrawCell(list, group[i], new RowTarget(list, g, i));
                }
            }
            else
            {
                for (int i = 0; i < items.Count; i++) DrawCell(list, items[i], new RowTarget(list, -1, i));
            }
            if (items.Count == 0 && _quietDepth == 0) Line("(empty list)");
            if (list.Footer is View footer) DrawElement(footer);
        }

        private void DrawCell(ListView list, Cell cell, RowTarget row)
        {
            row.Cell = cell;
            // Every row of the list is laid out and written, not only those that fit on the screen
            // as with Android's recycled rows. A cell gets Appearing and ItemAppearing only the
            // first time this Screen draws it, because _cellsShown is never emptied, and it never
            // gets Disappearing. Android's list raises these again as rows scroll in and out of
            // view.
            if (_cellsShown.Add(cell))
            {
                if (cell is ViewCell viewCell && viewCell.View != null)
                {
                    EnablePlatform(viewCell.View);
                    var height = list.HasUnevenRows ? viewCell.View.Measure(Window.Width, double.PositiveInfinity).Request.Height : (list.RowHeight > 0 ? list.RowHeight : 48);
                    viewCell.View.Layout(new Rectangle(0, 0, Window.Width, height));
                }
                cell.SendAppearing();
                list.SendCellAppearing(cell);
            }
            if (cell is SwitchCell switchCell)
            {
                Line($"{TargetMark(switchCell)} {switchCell.Text}: switch {(switchCell.On ? "on" : "off")}");
                return;
            }
            if (cell is EntryCell entryCell)
            {
                Line($"{TargetMark(entryCell)} {entryCell.Label} entry{Quote(entryCell.Placeholder)}: {Value(entryCell.Text)}");
                return;
            }
            _indent++;
            _cellDepth++;
            Line($"{TargetMark(row)} {CellText(cell)}{(cell.IsEnabled ? string.Empty : " (disabled)")}");
            if (cell is ViewCell view && view.View != null)
            {
                _quietDepth++;
                _indent++;
                DrawElement(view.View);
                _indent--;
                _quietDepth--;
            }
            _cellDepth--;
            _indent--;
        }

        #endregion

        #region Texts

        private static string CellText(Cell cell)
        {
            switch (cell)
            {
                case null: return string.Empty;
                case ImageCell image when string.IsNullOrEmpty(image.Text): return Describe(image.ImageSource);
                case TextCell text: return string.IsNullOrEmpty(text.Detail) ? text.Text : $"{text.Text} - {text.Detail}";
                case ViewCell view: return view.View == null ? string.Empty : Summary(view.View);
                default: return cell.GetType().Name;
            }
        }

        /// <summary>The texts inside a view, for a tappable view or a list row; its images if it has no text.</summary>
        private static string Summary(View view)
        {
            var texts = new List<string>();
            var images = new List<string>();
            void Collect(Element element)
            {
                if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0)) return;
                switch (element)
                {
                    case Label label: texts.Add(TextOf(label)); return;
                    case Button button: texts.Add(button.Text); return;
                    case Entry entry: texts.Add(entry.IsPassword ? null : entry.Text ?? entry.Placeholder); return;
                    case Image image: images.Add(ImageOf(image, image.Source)); return;
                }
                var text = Property(element, "Text")?.GetValue(element) as string;
                if (text != null && !element.LogicalChildren.Any()) texts.Add(text);
                if (element is View other && !(element is Layout)) images.Add(ImageOf(other, null));
                foreach (var child in element.LogicalChildren) Collect(child);
            }
            Collect(view);
            var summary = string.Join(" | ", texts.Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => t.Trim().Replace('\n', ' ')));
            if (summary.Length == 0) summary = string.Join(" ", images.Where(i => !string.IsNullOrEmpty(i)).Select(i => $"<{i}>"));
            if (summary.Length == 0) summary = $"<{view.GetType().Name}>";
            return summary.Length > 120 ? summary.Substring(0, 117) + "..." : summary;
        }

        private static string TextOf(Label label) => label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

        /// <summary>The image a view shows: its source, else an image path of the app's own controls (SvgPath, say).</summary>
        private static string ImageOf(View view, ImageSource source)
        {
            if (source != null) return Describe(source);
            var path = view.GetType().GetProperties().FirstOrDefault(p => p.PropertyType == typeof(string) && (p.Name.EndsWith("Path") || p.Name.Contains("Svg")) && p.GetIndexParameters().Length == 0);
            return path?.GetValue(view) as string;
        }

        /// <summary>The public property of that name, the most derived one where a class hides another.</summary>
        internal static PropertyInfo Property(object target, string name)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null) return property;
            }
            return null;
        }

        private static string Describe(object source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                case UrlWebViewSource url: return url.Url;
                case HtmlWebViewSource html: return $"html, {html.Html?.Length ?? 0} characters";
                case null: return string.Empty;
                default: return source.GetType().Name;
            }
        }

        private static string Quote(string text) => string.IsNullOrWhiteSpace(text) ? string.Empty : $" \"{text}\"";

        private static string Value(string text) => string.IsNullOrEmpty(text) ? "____" : text;

        private static string Choices(IEnumerable<string> items)
        {
            var list = items.ToList();
            var shown = list.Take(30).Select((item, i) => $"{i}={item}");
            return "(" + string.Join(", ", shown) + (list.Count > 30 ? $", ... {list.Count} in all" : string.Empty) + ")";
        }

        #endregion

        #region Targets of commands

        public sealed class TabTarget
        {
            public TabTarget(TabbedPage tabbed, Page page) { Tabbed = tabbed; Page = page; }
            public TabbedPage Tabbed { get; }
            public Page Page { get; }
        }

        public sealed class SpanTarget
        {
            public SpanTarget(Label label, Span span) { Label = label; Span = span; }
            public Label Label { get; }
            public Span Span { get; }
        }

        public sealed class RowTarget
        {
            public RowTarget(ListView list, int group, int index) { List = list; Group = group; Index = index; }
            public ListView List { get; }
            public int Group { get; }
            public int Index { get; }
            public Cell Cell { get; set; }
        }

        #endregion
    }
}
