// Stand-in for the phone's screen and touch: prints the current page as text, every visible element
// in order (list items through their own templates), and carries out one typed command.
using System.Collections;
using System.Text;
using EvraBex.Controls;
using Microsoft.Maui.Networking;

namespace EvraBex.Host;

public static class Screen
{
    /// <summary>A visible element as printed, with the list row it stands in (if any).</summary>
    record Item(Element Element, string Text, Cell Cell = null, int Row = 0);

    public static Page Page => Platform.Shell.CurrentPage;

    public static string Render()
    {
        var page = Page;
        var sb = new StringBuilder($"== {page.Title} ==\n");
        var section = Platform.Shell.CurrentItem?.CurrentItem;
        var tabs = section?.Items.Where(c => c.IsVisible).ToList();
        if (tabs?.Count > 1 && page.Navigation.NavigationStack.Count <= 1)
            sb.AppendLine("tabs: " + string.Join(" | ", tabs.Select(t => t == section.CurrentItem ? $"*{t.Title}*" : t.Title)));
        if (page.ToolbarItems.Count > 0)
            sb.AppendLine("toolbar: " + string.Join(" ", page.ToolbarItems.Select(t => $"[{t.Text}]")));
        string row = null;
        foreach (var item in Items(page))
        {
            if (row != null && (item.Row == 0 || item.Text.StartsWith('#') || item.Cell != null))
            {
                sb.AppendLine(row);
                row = null;
            }
            if (item.Text.StartsWith('#') && item.Row > 0)
                row = "  " + item.Text;
            else if (row != null)
                row += (row.EndsWith($"#{item.Row}") ? " " : " | ") + item.Text;
            else
                sb.AppendLine((item.Row > 0 ? "     " : "") + item.Text);
        }
        if (row != null)
            sb.AppendLine(row);
        return sb.ToString().TrimEnd();
    }

    static List<Item> Items(Page page)
    {
        var items = new List<Item>();
        Walk(page, items, 0);
        return items;
    }

    static void Walk(Element element, List<Item> items, int row)
    {
        // Only IsVisible hides an element. Zero opacity, zero size or a place off screen still
        // prints.
        if (element is VisualElement { IsVisible: false })
            return;
        void Add(string text) => items.Add(new Item(element, text, null, row));
        switch (element)
        {
            case PDFView pdf: Add($"document: {pdf.Uri}{(pdf.IsPDF ? " (pdf)" : "")}"); return;
            case Label label:
                string text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                if (!string.IsNullOrWhiteSpace(text)) Add(text.Replace("\r\n", " / ").Replace("\n", " / "));
                return;
            case Entry entry: Add($"{entry.Placeholder}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}"); return;
            case SearchBar search: Add($"{search.Placeholder}: {search.Text}"); return;
            case Button button: Add($"[{ButtonText(button)}]{(button.IsEnabled ? "" : " (disabled)")}"); return;
            case Picker picker: Add($"{picker.Title}: {picker.SelectedItem switch { null => "-", _ => picker.Items.ElementAtOrDefault(picker.SelectedIndex) }} (choices: {string.Join(" | ", picker.Items)})"); return;
            case DatePicker date: Add($"date: {date.Date:yyyy-MM-dd}"); return;
            case RadioButton radio: Add($"({(radio.IsChecked ? "x" : " ")}) {radio.Content}"); return;
            case Image image: Add($"image: {Describe(image.Source)}"); return;
            case ActivityIndicator busy: if (busy.IsRunning) Add("(busy)"); return;
            case ListView listView:
                Rows(listView.ItemsSource, listView.ItemTemplate, listView, null, null, false, items);
                return;
            case ItemsView itemsView:
                var grouped = itemsView is GroupableItemsView g && g.IsGrouped;
                Rows(itemsView.ItemsSource, itemsView.ItemTemplate, itemsView,
                    (itemsView as GroupableItemsView)?.GroupHeaderTemplate, (itemsView as GroupableItemsView)?.GroupFooterTemplate, grouped, items);
                return;
        }
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().ToList())
            Walk(child, items, row);
    }

    /// <summary>
    /// Every row is built and printed, with no scrolling or recycling, unlike a phone, which
    /// creates only the rows in view.
    /// </summary>
    static void Rows(IEnumerable source, DataTemplate template, BindableObject list, DataTemplate header, DataTemplate footer, bool grouped, List<Item> items)
    {
        int row = 0;
        foreach (var item in source ?? Array.Empty<object>())
        {
            if (grouped)
            {
                Template(header, item, list, items, 0);
                foreach (var child in (IEnumerable)item)
                    Template(template, child, list, items, ++row);
                Template(footer, item, list, items, 0);
            }
            else
                Template(template, item, list, items, ++row);
        }
    }

    static void Template(DataTemplate template, object item, BindableObject list, List<Item> items, int row)
    {
        if (template == null)
            return;
        if (template is DataTemplateSelector selector)
            template = selector.SelectTemplate(item, list);
        var content = template.CreateContent();
        ((BindableObject)content).BindingContext = item;
        var view = content is ViewCell cell ? cell.View : (View)content;
        if (row > 0)
            items.Add(new Item(view, $"#{row}", content as Cell, row));
        Walk(view, items, row);
        if (content is Cell { ContextActions.Count: > 0 } withActions && row > 0)
            items.Add(new Item(view, "actions: " + string.Join(" ", withActions.ContextActions.Select(a => $"[{a.Text}]")), withActions, row));
    }

    static string ButtonText(Button button) =>
        !string.IsNullOrEmpty(button.Text) ? button.Text.Trim() : (button.ImageSource as FileImageSource)?.File ?? "";

    static string Describe(ImageSource source) => source switch
    {
        null => "(none)",
        FileImageSource file => file.File,
        UriImageSource uri => uri.Uri.ToString(),
        StreamImageSource stream => Bytes(stream),
        _ => source.ToString(),
    };

    static string Bytes(StreamImageSource source)
    {
        try
        {
            using var stream = source.Stream(CancellationToken.None).GetAwaiter().GetResult();
            using var ms = new MemoryStream();
            stream.CopyTo(ms);
            return $"{ms.Length} bytes";
        }
        catch (Exception)
        {
            return "stream";
        }
    }

    /// <summary>Carries out one command and returns what the screen shows after it.</summary>
    public static string Execute(string line)
    {
        string verb = line.Split(' ')[0], rest = line.Length > verb.Length ? line[(verb.Length + 1)..].Trim() : "";
        string error = null;
        var output = new StringBuilder();
        var previous = Platform.Output;
        Platform.Output = s => output.AppendLine(s);
        try
        {
            Platform.Ui.Run(() => error = verb switch
            {
                "go" => Go(rest),
                "menu" => Menu(rest),
                "flyout" => Flyout(output),
                "type" => Type(rest),
                "date" => Date(rest),
                "tap" => Tap(rest),
                "pick" => Pick(rest),
                "photo" => Photo(rest),
                "offline" => Network(NetworkAccess.None),
                "online" => Network(NetworkAccess.Internet),
                "show" => null,
                _ => "commands: go ROUTE | menu TITLE | flyout | type PLACEHOLDER TEXT | date LABEL yyyy-mm-dd | tap TEXT [ROW] | pick NAME ITEM | photo PATH | offline | online | show | quit",
            });
            Platform.Ui.Run(Platform.Realize);
        }
        catch (Exception e)
        {
            error = $"{e.GetType().Name}: {e.Message}";
        }
        finally
        {
            Platform.Output = previous;
        }
        if (error != null)
            output.AppendLine("! " + error);
        try
        {
            if (verb != "flyout")
                output.Append(Render());
        }
        catch (Exception e)
        {
            output.Append($"! {e.GetType().Name}: {e.Message}");
        }
        return output.ToString().TrimEnd();
    }

    static string Network(NetworkAccess access)
    {
        Platform.Network = access;
        return null;
    }

    static string Go(string route)
    {
        _ = Platform.Shell.GoToAsync(route);
        return null;
    }

    static IEnumerable<Element> FlyoutEntries() =>
        ((IShellController)Platform.Shell).GenerateFlyoutGrouping().SelectMany(g => g);

    static string Title(Element e) => e switch
    {
        BaseShellItem item => item.Title,
        MenuItem menu => menu.Text,
        _ => e.ToString(),
    };

    static bool Enabled(Element e) => e switch
    {
        BaseShellItem item => item.IsEnabled,
        _ => true,
    };

    static string Flyout(StringBuilder output)
    {
        foreach (var entry in FlyoutEntries())
            output.AppendLine($"{Title(entry)}{(Enabled(entry) ? "" : " (disabled)")}");
        return null;
    }

    static string Menu(string title)
    {
        var entry = FlyoutEntries().FirstOrDefault(e => string.Equals(Title(e), title, StringComparison.OrdinalIgnoreCase));
        if (entry != null)
        {
            if (!Enabled(entry))
                return $"'{title}' is disabled";
            ((IShellController)Platform.Shell).OnFlyoutItemSelected(entry);
            return null;
        }
        var section = Platform.Shell.CurrentItem?.CurrentItem;
        var content = section?.Items.FirstOrDefault(c => c.IsVisible && string.Equals(c.Title, title, StringComparison.OrdinalIgnoreCase));
        if (content == null)
            return $"no menu entry '{title}'";
        section.CurrentItem = content;
        return null;
    }

    /// <summary>Splits "NAME REST" where NAME is the longest of the names that starts the text.</summary>
    static (T Found, string Remainder) Split<T>(string text, IEnumerable<T> candidates, Func<T, string> name) =>
        candidates.Where(c => !string.IsNullOrEmpty(name(c)) && (text.Equals(name(c), StringComparison.OrdinalIgnoreCase)
                || text.StartsWith(name(c) + " ", StringComparison.OrdinalIgnoreCase)))
            .OrderByDescending(c => name(c).Length).Select(c => (c, text[name(c).Length..].Trim())).FirstOrDefault();

    static string Type(string rest)
    {
        var inputs = Items(Page).Select(i => i.Element).OfType<InputView>().ToList();
        var (input, text) = Split(rest, inputs, i => i.Placeholder);
        if (input == null)
            return $"no field for '{rest}'";
        // The whole text is set in one step, and Completed is never raised as the Return key would
        // raise it.
        input.Text = text;
        return null;
    }

    static string Date(string rest)
    {
        var items = Items(Page);
        var pickers = items.Select((item, index) => (item, index)).Where(p => p.item.Element is DatePicker)
            .Select(p => (Picker: (DatePicker)p.item.Element, Label: items.Take(p.index).LastOrDefault(i => i.Element is Label)?.Text));
        var (found, value) = Split(rest, pickers, p => p.Label);
        if (found.Picker == null)
            return $"no date for '{rest}'";
        found.Picker.Date = DateTime.ParseExact(value, "yyyy-MM-dd", null);
        return null;
    }

    static string Tap(string rest)
    {
        var items = Items(Page);
        var toolbar = Page.ToolbarItems.FirstOrDefault(t => string.Equals(t.Text, rest, StringComparison.OrdinalIgnoreCase));
        if (toolbar != null)
        {
            ((IMenuItemController)toolbar).Activate();
            return null;
        }
        var button = items.Select(i => i.Element).OfType<Button>().FirstOrDefault(b => string.Equals(ButtonText(b), rest, StringComparison.OrdinalIgnoreCase));
        if (button != null)
        {
            if (!button.IsEnabled)
                return $"'{rest}' is disabled";
            ((IButtonController)button).SendClicked();
            return null;
        }
        int space = rest.LastIndexOf(' ');
        if (space > 0 && int.TryParse(rest[(space + 1)..], out int row))
        {
            var action = items.Where(i => i.Cell != null && i.Row == row).SelectMany(i => i.Cell.ContextActions)
                .FirstOrDefault(a => string.Equals(a.Text, rest[..space], StringComparison.OrdinalIgnoreCase));
            if (action != null)
            {
                ((IMenuItemController)action).Activate();
                return null;
            }
        }
        return $"nothing to tap named '{rest}'";
    }

    static string Pick(string rest)
    {
        var elements = Items(Page).Select(i => i.Element).ToList();
        var (picker, choice) = Split(rest, elements.OfType<Picker>(), p => p.Title);
        if (picker != null)
        {
            int index = int.TryParse(choice, out int n) ? n - 1 : picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, choice, StringComparison.OrdinalIgnoreCase)));
            if (index < 0 || index >= picker.Items.Count)
                return $"'{choice}' is not a choice of {picker.Title}";
            picker.SelectedIndex = index;
            return null;
        }
        var radios = elements.OfType<RadioButton>().ToList();
        var groups = radios.Select(r => r.GroupName ?? RadioButtonGroup.GetGroupName(r.Parent)).Distinct();
        var (group, content) = Split(rest, groups, g => g);
        var radio = radios.FirstOrDefault(r => Equals(r.GroupName ?? RadioButtonGroup.GetGroupName(r.Parent), group)
            && string.Equals(r.Content?.ToString(), content, StringComparison.OrdinalIgnoreCase));
        if (radio != null)
        {
            radio.IsChecked = true;
            return null;
        }
        if (rest.StartsWith("list "))
        {
            var list = elements.OfType<ListView>().FirstOrDefault();
            var rows = list?.ItemsSource?.Cast<object>().ToList();
            if (rows != null && int.TryParse(rest[5..], out int r) && r >= 1 && r <= rows.Count)
            {
                // Only ItemSelected follows. ItemTapped, which a real tap on the row also raises,
                // is not raised.
                list.SelectedItem = rows[r - 1];
                return null;
            }
        }
        return $"nothing to pick for '{rest}'";
    }

    static string Photo(string path)
    {
        if (!File.Exists(path))
            return $"no file '{path}'";
        Platform.NextPhoto = path;
        return null;
    }
}
