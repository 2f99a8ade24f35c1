/*
 * Builds, in code, the view tree for one lesson item of a list on the unit page. The item shows
 * the lesson name, then two alternative grids whose visibility follows the view model's
 * ShowVertical and ShowHorizontal flags. Each grid holds the same three detail labels and three
 * word buttons in a different layout. Item fields such as LessonName and Level0Words bind to the
 * item's own binding context. Commands such as ItemTapped, ListenTapped and ReadTapped bind to the
 * nearest ancestor context that is a UnitViewModel. The shared converter is looked up first
 * through local parent resources, then application resources.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using 语文学习助手.ViewModels;

namespace 语文学习助手.Views {
    public partial class UnitPage : ContentPage {

        private sealed partial class LessonTemplate {

            /// <summary>
            /// Each call builds a new, unshared tree, so every list item gets its own views and
            /// bindings.
            /// </summary>
            internal object LoadDataTemplate() {
                // The converter is resolved once, before any view is created, and the same
                // instance is passed to every label and button. If the key is missing, the method
                // throws before building anything.
                IValueConverter nullToVisibility = (IValueConverter)FindStaticResource("NullToVisibilityConverter");

                StackLayout itemLayout = new StackLayout();
                itemLayout.Padding = new Thickness(10);

                TapGestureRecognizer tapGesture = new TapGestureRecognizer();
                tapGesture.NumberOfTapsRequired = 1;
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTapped", source: ViewModelSource()));
                // The "." path passes the whole lesson item as the command parameter, so
                // ItemTapped receives the tapped lesson rather than the view model.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                itemLayout.GestureRecognizers.Add(tapGesture);

                Label lessonNameLabel = new Label();
                lessonNameLabel.SetBinding(Label.TextProperty, new Binding("LessonName"));
                lessonNameLabel.LineBreakMode = LineBreakMode.NoWrap;
                lessonNameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
                lessonNameLabel.FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label));
                itemLayout.Children.Add(lessonNameLabel);

                Grid verticalGrid = new Grid();
                verticalGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowVertical", source: ViewModelSource()));
                verticalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The buttons column is fixed at 200 units and the words column takes the rest.
                // For example, in a 400-unit item with 10 units of padding on each side, the words
                // column gets 380 − 200 = 180 units.
                verticalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200) });

                StackLayout verticalWords = CreateWordsLayout(nullToVisibility);
                Grid.SetColumn(verticalWords, 0);
                verticalGrid.Children.Add(verticalWords);

                StackLayout verticalButtons = new StackLayout();
                verticalButtons.Orientation = StackOrientation.Vertical;
                Grid.SetColumn(verticalButtons, 1);
                AddWordButtons(verticalButtons, nullToVisibility);
                verticalGrid.Children.Add(verticalButtons);
                itemLayout.Children.Add(verticalGrid);

                Grid horizontalGrid = new Grid();
                horizontalGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowHorizontal", source: ViewModelSource()));
                horizontalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The star weights give a 1:4 split. For a 500-unit-wide grid, the words column
                // gets 100 units and the buttons get 400.
                horizontalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });

                StackLayout horizontalWords = CreateWordsLayout(nullToVisibility);
                Grid.SetColumn(horizontalWords, 0);
                horizontalGrid.Children.Add(horizontalWords);

                FlexLayout horizontalButtons = new FlexLayout();
                Grid.SetColumn(horizontalButtons, 1);
                horizontalButtons.Direction = FlexDirection.Row;
                // SpaceEvenly spreads the three buttons across the row with equal gaps.
                horizontalButtons.JustifyContent = FlexJustify.SpaceEvenly;
                AddWordButtons(horizontalButtons, nullToVisibility);
                horizontalGrid.Children.Add(horizontalButtons);
                itemLayout.Children.Add(horizontalGrid);

                BoxView separator = new BoxView();
                separator.HeightRequest = 1d;
                separator.HorizontalOptions = LayoutOptions.FillAndExpand;
                separator.Color = Color.LightGray;
                itemLayout.Children.Add(separator);

                return itemLayout;
            }

            /// <summary>
            /// A new source is created for each binding. FindAncestorBindingContext resolves only
            /// once the element is in the visual tree, using the first ancestor whose binding
            /// context is a UnitViewModel.
            /// </summary>
            private static RelativeBindingSource ViewModelSource() {
                return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(UnitViewModel));
            }

            private static StackLayout CreateWordsLayout(IValueConverter nullToVisibility) {
                StackLayout wordsLayout = new StackLayout();
                wordsLayout.Orientation = StackOrientation.Vertical;
                wordsLayout.Children.Add(CreateDetailLabel("Title", nullToVisibility));
                wordsLayout.Children.Add(CreateDetailLabel("ReadingWords", nullToVisibility));
                wordsLayout.Children.Add(CreateDetailLabel("WritingWords", nullToVisibility));
                return wordsLayout;
            }

            private static Label CreateDetailLabel(string path, IValueConverter nullToVisibility) {
                Label label = new Label();
                label.SetBinding(Label.TextProperty, new Binding(path));
                // The same path drives both the text and the visibility, passing
                // "Collapsed,Visible" to the converter, so each label's visibility follows its own
                // field.
                label.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, converter: nullToVisibility, converterParameter: "Collapsed,Visible"));
                label.LineBreakMode = LineBreakMode.NoWrap;
                label.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                label.FontSize = 18d;
                return label;
            }

            private static void AddWordButtons(Layout<View> layout, IValueConverter nullToVisibility) {
                // The display text is passed through unchanged. Both "Level1Words" and
                // "Level2Words" use ReadTapped and differ only in the word list sent as the
                // parameter.
                layout.Children.Add(CreateWordButton("听写写字表", "Level0Words", "ListenTapped", nullToVisibility));
                layout.Children.Add(CreateWordButton("辨认识字表", "Level1Words", "ReadTapped", nullToVisibility));
                layout.Children.Add(CreateWordButton("辨认全部字", "Level2Words", "ReadTapped", nullToVisibility));
            }

            private static Button CreateWordButton(string text, string wordsPath, string commandPath, IValueConverter nullToVisibility) {
                Button button = new Button();
                button.Margin = new Thickness(0, 0, 0, 0);
                button.Text = text;
                button.FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Button));
                // Visibility and the command parameter both bind to wordsPath, so each button's
                // visibility follows the word list it would pass to the command.
                button.SetBinding(VisualElement.IsVisibleProperty, new Binding(wordsPath, converter: nullToVisibility, converterParameter: "Collapsed,Visible"));
                button.SetBinding(Button.CommandProperty, new Binding(commandPath, source: ViewModelSource()));
                button.SetBinding(Button.CommandParameterProperty, new Binding(wordsPath));
                button.BackgroundColor = Color.White;
                button.TextColor = Color.Gray;
                return button;
            }

            private object FindStaticResource(string key) {
                // Candidates that are not VisualElements, or that have no resources, are skipped.
                // The first match in enumeration order wins.
                if (parentValues != null) {
                    foreach (object parent in parentValues) {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                            return value;
                    }
                }
                // Application resources are a fallback only. A null Application.Current is
                // skipped, so the method falls through to the exception.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return appValue;
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
