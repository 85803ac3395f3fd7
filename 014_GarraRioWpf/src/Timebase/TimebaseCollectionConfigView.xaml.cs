/*
 * Builds a two-column grid of selectable value buttons from a view model's list of engineering
 * numbers, with one group per engineering magnitude. The view model arrives through SetViewModel
 * or a DataContext change. Changes to its availability or its choice list rebuild the whole Stack,
 * and changes to its current value only move the highlight. Each group is a localized unit label,
 * a UniformGrid named after its magnitude, and a spacer rectangle. Clicks write the value back to
 * the view model, and OnCurrentChanged later finds the matching grid by name and the matching
 * button by its text.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic;

using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Linq;
using System.Reactive.Linq;

using ConverterSupport;
using Velbebex.ViewModels.Timebase;
using Velbebex.Common.Types.Engineering;
using GarraRio.Wpf.Controls.Buttons;
using Velbebex.Helpers.Extensions.Engineering;
using System.Windows;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Base.Infrastructure;
using Velbebex.MVVM.WPF.Extensions;
using System.Windows.Shapes;
using Fonts = Velbebex.Services.Definitions.Fonts;

namespace GarraRio.Wpf.Timebase
{
    internal sealed partial class TimebaseCollectionConfigView
    {
        // --------------------------------------------------------------------
        #region Constructor
        public TimebaseCollectionConfigView()
        {
            // Reads the shared resource before the XAML loads. A missing key yields null and falls
            // back to transparent, but a resource that is not a SolidColorBrush makes the cast
            // throw.
            _emptyBrush = (SolidColorBrush)Application.Current.Resources["TimebaseCollectionView.Empty"] ?? Brushes.Transparent;

            InitializeComponent();
            // Any object assigned as DataContext is routed through OnDataContextChanged, which
            // hands a matching view model to SetViewModel.
            DataContextChanged += OnDataContextChanged;
        }
        #endregion
        // #################################################################
        #region Данные
        /// <summary>модель представления</summary>
        private TimebaseCollectionConfigViewModel _viewModel;

        /// <summary>кисть для пустого пространства между группами</summary>
        private readonly SolidColorBrush _emptyBrush;
        #endregion
        // #################################################################
        #region Операции
        /// <summary>инициализировать данными</summary>
        /// <param name="data">данные</param>
        public void SetViewModel(TimebaseCollectionConfigViewModel data)
        {
            DataContext = data;
            // Both local handlers ignore their argument and rebuild everything, because button
            // IsEnabled and the set of groups are fixed when the buttons are created.
            void OnAttachedChanged(bool isAvailable)
            {
                RefreshView();
            }
            void OnChoicesChanged(IList<EngineeringNumber> items)
            {
                RefreshView();
            }

            _viewModel = data;
            // Each subscription returned by AttachMethodUp is registered with the view model's
            // ShouldDispose, so its lifetime follows the view model and not this control.
            _viewModel.ShouldDispose(_viewModel.AttachMethodUp(() => _viewModel.IsAvailable, OnAttachedChanged));
            _viewModel.ShouldDispose(_viewModel.AttachMethodUp(() => _viewModel.Current, OnCurrentChanged));
            _viewModel.ShouldDispose(_viewModel.AttachMethodUp(() => _viewModel.Choices, OnChoicesChanged));
            // Builds the buttons from the view model's current state straight away, without
            // waiting for the first change notification.
            RefreshView();
            _viewModel.Invalidate();
        }
        // --------------------------------------------------------
        /// <summary>обновить вид</summary>
        private void RefreshView()
        {
            // сбрасываем ранее созданное содержимое
            Stack.Children.Clear();

            // Keeps one sample per magnitude, in order of first appearance. For example, choices 1
            // ms, 2 ms, 5 ms, 10 µs give [1 ms, 10 µs], so two groups are built.
            EngineeringNumber[] valuesByMagnitudes = _viewModel.Choices.GroupBy(x => x.EngineeringMagnitude).Select(x => x.First()).ToArray();

            // для каждой единицы измерения создаѐм набор значений
            #region Перебираем множители без дублирований и формируем по ним ряды значений
            for (int i = 0; i < valuesByMagnitudes.Length; i++)
            {
                // находим все значения в выбранной приставке
                EngineeringNumber currentMagnitudeSample = valuesByMagnitudes[i];

                // содержимое описывается сеткой
                UniformGrid grid = new UniformGrid
                {
                    Name = currentMagnitudeSample.EngineeringMagnitude + "Choices",
                    Columns = 2,
                    Margin = new Thickness(3, 3, 3, 9)
                };

                // каждый список значений начинается с небольшой подписи единицы измерения
                LocalizedData localizedUnit = new LocalizedData(currentMagnitudeSample.GetUnitResourceString());
                // Every rebuild creates a new LocalizedData per group and registers it with the
                // view model. These objects accumulate there until the view model releases them.
                _viewModel.ShouldDispose(localizedUnit);

                Label name = new Label
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    Style = FindResource("TimebaseCollectionView.Unit") as Style,
                    Margin = new Thickness(3, 3, 3, 20),
                };

                // The label's Content follows the property named "lwe" on localizedUnit, so the
                // unit text updates without a rebuild.
                name.SetBinding(ContentControl.ContentProperty, new Binding("lwe")
                {
                    Source = localizedUnit
                });

                Stack.Children.Add(name);

                // находим все функции с такой же приставкой и также выводим на представление
                List<EngineeringNumber> itemsWithCurrentMagnitude = _viewModel.IsDisposed
                    ? new List<EngineeringNumber>()
                    : _viewModel.Choices.Where(x => x.EngineeringMagnitude == currentMagnitudeSample.EngineeringMagnitude).ToList();

                // The returned number is used only as a count of invisible cells placed before the
                // buttons. In the two-column grid, a count of 1 pushes the first button into the
                // right column. The items list is empty once the view model is disposed, so the
                // grid then gets no buttons.
                int elementsCount125 = itemsWithCurrentMagnitude.Return125Index();

                for (int j = 0; j < elementsCount125; j++)
                {
                    grid.Children.Add(new UIElement() { Visibility = Visibility.Hidden });
                }

                foreach (EngineeringNumber sample in itemsWithCurrentMagnitude)
                {
                    CreateButton(grid, sample);
                }

                // после всех значений не забудем добавить объект в панель
                Stack.Children.Add(grid);

                // после всего этого добавим небольшое пустое пространство
                Rectangle vertical = new Rectangle
                {
                    Height = 4,
                    Fill = _emptyBrush,
                    Margin = new Thickness(3, 3, 3, 21),
                };

                // The spacer is added after the grid, so the Stack holds the sequence label, grid,
                // spacer for each magnitude.
                Stack.Children.Add(vertical);
            }
            #endregion

            // Reapplies the selection to the freshly created buttons, matching by text within the
            // grid of the value's magnitude.
            OnCurrentChanged(_viewModel.Current);
        }
        // --------------------------------------------------------
        /// <summary>создать кнопку и привязать обработчик события</summary>
        /// <param name="panel">панель одной из групп</param>
        /// <param name="engineering">значение кнопки</param>
        private void CreateButton(Panel panel, EngineeringNumber engineering)
        {
            // Если не отменили подписку и корректное значение
            if (_viewModel.IsDisposed || engineering == null || panel == null)
            {
                // A disposed view model or missing argument adds no button, leaving that grid cell
                // absent.
                return;
            }

            // IsSelected uses equality with Current, and Content is the value string with argument
            // 0. OnCurrentChanged later compares against that same string to find the button
            // again.
            HintedButton button = new HintedButton
            {
                IsEnabled = _viewModel.IsAvailable,
                IsSelected = _viewModel.Current == engineering,
                Height = 11,
                MinWidth = 22,
                Content = engineering.GetValueString(0),
                FontSize = Fonts.Medium
            };

            // При клике меняем
            _viewModel.ShouldDispose(Observable.FromEventPattern<RoutedEventHandler, EventArgs>(
                conversion: x => x.Invoke,
                addHandler: x => button.Click += x,
                removeHandler: x => button.Click -= x)
            .Subscribe(x =>
            {
                // Writes the choice into the view model first, then highlights the clicked button
                // directly.
                _viewModel.Current = engineering; // при клике передаю значение во вьюмоделку
                OnFunctionClick(button);
            }));

            panel.Children.Add(button);
        }
        // --------------------------------------------------------
        /// <summary>обрабатывает изменения в коллекции перечисленных величин для возможных кнопок</summary>
        /// <param name="value">величина, ставшая новой</param>
        private void OnCurrentChanged(EngineeringNumber value)
        {
            // сначала отменяем выделение
            List<HintedButton> addressButtons = FoundAllButtons();

            // Clears the highlight everywhere first, so a null value or an unmatched value leaves
            // nothing selected.
            addressButtons.ForEach(x => x.IsSelected = false);

            if (value == null)
            {
                return;
            }

            // находим набор с заданной переменной
            UniformGrid searchingPanel = FoundPanel(value);

            // Stops when no grid has the value's magnitude, or when the value's unit differs from
            // the unit of the first choice. In those cases the value is shown as unselected.
            if (searchingPanel == null || _viewModel.Choices.FirstOrDefault().Unit != value.Unit)
            {
                return;
            }

            // находим выделенную кнопку
            HintedButton searchingButton = VisualTreeSearch.ListDescendantsOfType<HintedButton>(searchingPanel).FirstOrDefault(x => x.Content.ToString() == EngineeringNumberExtension.GetValueString(value, 0));


            // The button is found by display text. If no button shows that text, the cleared state
            // stays.
            if (searchingButton != null)
            {
                searchingButton.IsSelected = true;
            }
        }
        // --------------------------------------------------------
        /// <summary>находит все кнопки в обработчике</summary>
        /// <returns>список всех кнопок</returns>
        private List<HintedButton> FoundAllButtons()
        {
            // Gathers every grid under Stack and then every HintedButton inside each grid, so
            // labels and spacers are skipped.
            List<UniformGrid> panels = VisualTreeSearch.ListDescendantsOfType<UniformGrid>(Stack);
            List<HintedButton> buttons = new List<HintedButton>();

            foreach (UniformGrid grid in panels)
            {
                buttons.AddRange(VisualTreeSearch.ListDescendantsOfType<HintedButton>(grid));
            }

            return buttons;
        }
        // --------------------------------------------------------
        /// <summary>возвращает панель с единицей измерения, соответствующей переданной</summary>
        /// <param name="engineering">величина</param>
        /// <returns>панель, если есть, иначе NULL</returns>
        private UniformGrid FoundPanel(EngineeringNumber engineering)
        {
            // Must produce the same text as the grid Name set in RefreshView, magnitude followed
            // by "Choices", or lookups find nothing.
            string name = $"{engineering.EngineeringMagnitude.ToString()}Choices";

            List<UniformGrid> panels = VisualTreeSearch.ListDescendantsOfType<UniformGrid>(Stack);

            // A null search result is treated as "no panel" and returned as null.
            if (panels is null)
            {
                return null;
            }

            return panels.FirstOrDefault(x => x.Name == name);
        }
        // --------------------------------------------------------
        /// <summary>обработчик клика по кнопке</summary>
        /// <param name="current">кнопка, по которой кликнули</param>
        private void OnFunctionClick(SelectedButton current)
        {
            // очищаем выделение всех кнопок
            List<HintedButton> buttons = FoundAllButtons();

            // Deselects every button in all groups, so only one button stays highlighted across
            // the whole view.
            buttons.ForEach(x => x.IsSelected = false);
            // выделяем выбранную кнопку
            if (current != null)
            {
                // A null button simply leaves everything deselected.
                current.IsSelected = true;
            }
        }
        #endregion
        // #################################################################
        #region Действия сделанные при обновлении представления
        /// <summary>устанавливает новые текущие данные</summary>
        /// <param name="args">новые данные</param>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // A DataContext of any other type, including null, is ignored, and the buttons already
            // built stay as they are.
            if (!(args.NewValue is TimebaseCollectionConfigViewModel model))
            {
                return;
            }

            SetViewModel(model);
        }
        #endregion
    }
}
