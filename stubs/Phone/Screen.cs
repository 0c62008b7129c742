// What the phone shows: the pages on screen walked down from Application.TopPage, one line per element the user
// sees, with what can be tapped (Targets) and what can be typed in, picked or switched (Fields).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Phone
{
	sealed record Target(Action Act, params string[] Texts);

	sealed class Screen
	{
		public readonly List<string> Lines = new List<string>();
		public readonly List<Target> Targets = new List<Target>();
		public readonly List<Element> Fields = new List<Element>();
		public readonly List<Target> DoubleTaps = new List<Target>();

		public Screen(Page top)
		{
			if (top == null)
				Lines.Add("== (no page)");
			else
				ShowPages(top);
			foreach (var alert in Alert.Open)
			{
				var head = alert.Message == null ? "[Sheet] " + Flat(alert.Title) : "[Alert] " + Flat(alert.Title) + ": " + Flat(alert.Message);
				Lines.Add(head + "  " + string.Join(" ", alert.Buttons.Select(b => "[" + b + "]")));
			}
		}

		public override string ToString() => string.Join(Environment.NewLine, Lines) + Environment.NewLine;

		// The pages on screen, outermost first: the open menu or the detail, the top of a navigation stack, the current tab.
		public static IEnumerable<Page> Shown(Page page)
		{
			for (; page != null; page = Inner(page))
				yield return page;
		}

		static Page Inner(Page page)
		{
			switch (page)
			{
				case MasterDetailPage md: return md.IsPresented && md.Master != null ? md.Master : md.Detail;
				case NavigationPage navigation: return navigation.CurrentPage;
				case TabbedPage tabs: return tabs.CurrentPage;
				case CarouselPage carousel: return carousel.CurrentPage;
				default: return null;
			}
		}

		void ShowPages(Page top)
		{
			var pages = Shown(top).ToList();
			var titled = pages.FirstOrDefault(p => !(p is MasterDetailPage || p is NavigationPage)) ?? pages.Last();
			var menuOpen = pages.OfType<MasterDetailPage>().Any(md => md.IsPresented && md.Master != null);
			Lines.Add("== " + Flat(titled.Title) + (menuOpen ? " (menu)" : ""));
			foreach (var tabs in pages.OfType<TabbedPage>())
				ShowTabs(tabs.Children, tabs.CurrentPage, p => tabs.CurrentPage = p);
			foreach (var carousel in pages.OfType<CarouselPage>())
				ShowTabs(carousel.Children.ToList<Page>(), carousel.CurrentPage, p => carousel.CurrentPage = (ContentPage)p);
			foreach (var item in pages.SelectMany(p => p.ToolbarItems))
			{
				Lines.Add("[Toolbar] " + Flat(item.Text ?? item.Icon?.File));
				Targets.Add(new Target(item.Activate, item.Text, item.Icon?.File));
			}
			Walk((pages.Last() as ContentPage)?.Content, null);
		}

		void ShowTabs(IList<Page> children, Page current, Action<Page> select)
		{
			var names = children.Select((child, i) => string.IsNullOrEmpty(child.Title) ? "page " + (i + 1) : child.Title).ToList();
			for (int i = 0; i < children.Count; i++)
			{
				var child = children[i];
				Targets.Add(new Target(() => select(child), names[i]));
			}
			Lines.Add("[Tabs] " + string.Join(" | ", names.Select((name, i) => children[i] == current ? "*" + name + "*" : name)));
		}

		// One element and what is below it; tap is the nearest tap gesture above it (null if none).
		void Walk(Element element, Action tap)
		{
			if (element == null || element is VisualElement && !((VisualElement)element).IsVisible)
				return;
			int targets = Targets.Count, fields = Fields.Count;
			var view = element as View;
			var recognizer = view?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
			if (recognizer != null)
				tap = () => recognizer.SendTapped(view);
			switch (element)
			{
				case Label label:
					if (string.IsNullOrWhiteSpace(label.Text))
						break;
					Lines.Add("[Label] " + Flat(Glyphs(label.Text)));
					if (tap != null)
						Targets.Add(new Target(tap, label.Text, Glyphs(label.Text)));
					break;
				case Image image:
					// Pictures of the data (a bound Source: avatars, flags, photos) and tappable icons; fixed decorations are left out.
					if (image.Source == null || !image.IsBound(Image.SourceProperty) && recognizer == null)
						break;
					Lines.Add("[Image] " + Flat(image.Source.ToString()));
					if (tap != null)
						Targets.Add(new Target(tap, image.Source.ToString()));
					foreach (var twice in image.GestureRecognizers.OfType<TapGestureRecognizer>().Where(r => r.NumberOfTapsRequired == 2))
						DoubleTaps.Add(new Target(() => twice.SendTapped(image), image.Source.ToString()));
					break;
				case ActivityIndicator busy:
					if (busy.IsRunning)
						Lines.Add("[Busy]");
					break;
				case Button button:
					Lines.Add("[Button] " + Flat(Glyphs(button.Text) ?? button.Image?.File));
					Targets.Add(new Target(button.SendClicked, button.Text ?? button.Image?.File, Glyphs(button.Text)));
					break;
				case InputView input:
					var hidden = input is Entry && ((Entry)input).IsPassword;
					Lines.Add(Tag(input.GetType().Name, input.Placeholder) + " " + (hidden ? new string('*', (input.Text ?? "").Length) : Flat(input.Text)));
					Fields.Add(input);
					break;
				case Switch toggle:
					Lines.Add(Tag("Switch", LabelNextTo(toggle)) + (toggle.IsToggled ? " on" : " off"));
					Fields.Add(toggle);
					break;
				case Picker picker:
					var picked = picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "- (" + picker.Items.Count + " items)";
					Lines.Add(Tag("Picker", picker.Title) + " " + Flat(picked));
					Fields.Add(picker);
					break;
				case Stepper stepper:
					Lines.Add(Tag("Stepper", RowName(stepper)) + " " + stepper.Value.ToString(CultureInfo.InvariantCulture));
					Fields.Add(stepper);
					break;
				case DatePicker date:
					Lines.Add(Tag("Date", RowName(date)) + " " + date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
					Fields.Add(date);
					break;
				case TimePicker time:
					Lines.Add(Tag("Time", RowName(time)) + " " + time.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture));
					Fields.Add(time);
					break;
				case Microcharts.Forms.ChartView chart:
					// An empty chart still takes taps on its area.
					var entries = (chart.Chart?.Entries ?? Enumerable.Empty<Microcharts.Entry>()).Select(e => ((e.Label == null ? "" : e.Label + " ") + (e.ValueLabel ?? e.Value.ToString("0.##", CultureInfo.InvariantCulture))).Trim());
					var kind = chart.Chart == null ? "chart" : "chart " + chart.Chart.GetType().Name;
					Lines.Add(("[" + char.ToUpper(kind[0]) + kind.Substring(1) + "] " + string.Join(" | ", entries)).TrimEnd());
					if (tap != null)
						Targets.Add(new Target(tap, kind));
					break;
				case ElbeRio.MapView map:
					if (map.Tracking != null && map.Tracking.Count > 0)
						Lines.Add("[Map] " + map.Tracking.Count + " points, " + LatLon(map.Tracking.First()) + " to " + LatLon(map.Tracking.Last()));
					break;
				case OxyPlot.Xamarin.Forms.PlotView plot:
					if (plot.Model == null || plot.Model.Series.Count == 0)
						break;
					Lines.Add("[Plot] " + string.Join(" / ", plot.Model.Axes.Select(a => a.Title + " (" + a.Unit + ")")) + ": " + string.Join(", ", plot.Model.Series.Select(PlotPoints))
						+ string.Concat(plot.Model.Annotations.OfType<OxyPlot.Annotations.LineAnnotation>().Select(a => "; line: " + Flat(a.Text))));
					// A view laid over the plot (same parent) takes the taps on it.
					var cover = plot.Parent?.LogicalChildren.OfType<View>().FirstOrDefault(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
					if (cover != null)
						Targets.Add(new Target(() => cover.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(cover), "chart"));
					break;
				case ListView list:
					foreach (var cell in list.LogicalChildren.OfType<Cell>().ToList())
						ShowRow(list, cell);
					break;
				case TableView table:
					foreach (var section in table.Root ?? Enumerable.Empty<TableSection>())
					{
						if (!string.IsNullOrEmpty(section.Title))
							Lines.Add("-- " + Flat(section.Title));
						foreach (var cell in section.ToList())
						{
							var texts = ShowCell(cell, false);
							if (!(cell is SwitchCell || cell is EntryCell))
								Targets.Add(new Target(cell.SendTapped, texts));
						}
					}
					break;
				default:
					foreach (var child in element.LogicalChildren.ToList())
						Walk(child, tap);
					break;
			}
			// A disabled view, and what is in it, is shown but takes no taps or typing.
			if (element is VisualElement && !((VisualElement)element).IsEnabled)
			{
				Targets.RemoveRange(targets, Targets.Count - targets);
				Fields.RemoveRange(fields, Fields.Count - fields);
			}
		}

		// A list row on one line: the texts its cell shows, then its context actions.
		void ShowRow(ListView list, Cell cell)
		{
			var texts = ShowCell(cell, true);
			if (list.IsGroupHeader(cell))
			{
				Lines.Add("-- " + string.Join(" | ", texts));
				return;
			}
			var actions = cell.ContextActions.ToList();
			Lines.Add("- row: " + string.Join(" | ", texts) + (actions.Count > 0 ? "  (" + string.Join(", ", actions.Select(a => a.Text)) + ")" : ""));
			Targets.Add(new Target(() => list.SendItemTapped(cell), texts));
			Targets.AddRange(actions.Select(a => new Target(a.Activate, a.Text)));
		}

		// Shows a cell's elements; returns the texts it shows (taken off the screen lines when squeezed into a row).
		string[] ShowCell(Cell cell, bool squeeze)
		{
			int start = Lines.Count;
			switch (cell)
			{
				case ViewCell viewCell:
					Walk(viewCell.View, null);
					break;
				case SwitchCell switchCell:
					Lines.Add(Tag("Switch", switchCell.Text) + (switchCell.On ? " on" : " off"));
					Fields.Add(cell);
					break;
				case EntryCell entryCell:
					Lines.Add(Tag("Entry", entryCell.Label) + " " + Flat(entryCell.Text));
					Fields.Add(cell);
					break;
				default:
					// Other cells (text or image cells) show their Text and Detail.
					foreach (var name in new[] { "Text", "Detail" })
					{
						var value = cell.GetType().GetProperty(name)?.GetValue(cell) as string;
						if (!string.IsNullOrWhiteSpace(value))
							Lines.Add("[Label] " + Flat(value));
					}
					break;
			}
			var texts = Lines.Skip(start).Select(l => l.StartsWith("[Label] ") ? l.Substring(8) : l).ToArray();
			if (squeeze)
				Lines.RemoveRange(start, Lines.Count - start);
			return texts;
		}

		// The names the phone's user can give a field: placeholder, title, label next to it, StyleId.
		public static IEnumerable<string> Names(Element field)
		{
			switch (field)
			{
				case InputView input: yield return input.Placeholder; break;
				case Picker picker: yield return picker.Title; break;
				case Switch toggle: yield return LabelNextTo(toggle); break;
				case SwitchCell switchCell: yield return switchCell.Text; break;
				case EntryCell entryCell: yield return entryCell.Label; break;
				case Stepper _: case DatePicker _: case TimePicker _: yield return RowName((View)field); break;
			}
			yield return field.StyleId;
		}

		// True if the element has this x:Name in its name scope.
		public static bool IsNamed(Element element, string name)
		{
			try
			{
				return ReferenceEquals(element.FindByName<object>(name), element);
			}
			catch (Exception)
			{
				return false;
			}
		}

		static string LabelNextTo(View view)
		{
			var siblings = view.Parent == null ? new List<Element>() : view.Parent.LogicalChildren.ToList();
			int i = siblings.IndexOf(view);
			var label = (i > 0 ? siblings[i - 1] as Label : null) ?? (i >= 0 && i + 1 < siblings.Count ? siblings[i + 1] as Label : null);
			return label?.Text;
		}

		// A stepper's or date's name: the first worded label in its row (the layout holding it).
		static string RowName(View view)
		{
			Func<Element, IEnumerable<Element>> all = null;
			all = e => new[] { e }.Concat(e.LogicalChildren.SelectMany(all));
			return view.Parent == null ? null : all(view.Parent).OfType<Label>().Select(l => l.Text)
				.FirstOrDefault(t => t != null && t.Any(char.IsLetter));
		}

		static string LatLon(BelroVik.TrackingLocation l) => l.Latitude.ToString("0.#####", CultureInfo.InvariantCulture) + "," + l.Longitude.ToString("0.#####", CultureInfo.InvariantCulture);

		// A plotted series: its points and the range of its values.
		static string PlotPoints(OxyPlot.Series.Series series)
		{
			var field = (series as OxyPlot.Series.DataPointSeries)?.DataFieldY ?? (series as OxyPlot.Series.BarSeries)?.ValueField;
			var items = ((series as OxyPlot.Series.ItemsSeries)?.ItemsSource as System.Collections.IEnumerable)?.Cast<object>().ToList();
			if (items == null || items.Count == 0 || field == null)
				return "no points";
			var values = items.Select(i => Convert.ToDouble(i.GetType().GetProperty(field).GetValue(i), CultureInfo.InvariantCulture)).ToList();
			return items.Count + " points, " + values.Min().ToString("0.#", CultureInfo.InvariantCulture) + " to " + values.Max().ToString("0.#", CultureInfo.InvariantCulture);
		}

		// An icon font's glyphs (private use characters) written as the XAML writes them: &#xf00c;
		static string Glyphs(string text) => text == null ? null : Regex.Replace(text, "[\uE000-\uF8FF]", m => "&#x" + ((int)m.Value[0]).ToString("x4") + ";");

		static string Tag(string kind, string name) => string.IsNullOrWhiteSpace(name) ? "[" + kind + "]" : "[" + kind + " " + Flat(name) + "]";

		static string Flat(string text) => Regex.Replace(text ?? "", @"\s*\r?\n\s*", " / ").Trim();
	}
}
