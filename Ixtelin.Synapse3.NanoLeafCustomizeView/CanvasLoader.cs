/*
 * Builds a WPF Canvas that draws the panel layout read from a Nanoleaf controller, then turns the
 * drawn panels into buttons. GetCanvas fetches the controller and runs a fixed chain of steps that
 * share state through fields. First the panel coordinates are shifted to start at zero. Then the
 * layout size, border gaps included, is measured and a shrink factor is picked against the view
 * model's canvas limits. Finally each panel is placed as a Grid holding a border, a rectangle and
 * an image. GetButtonGroup reads those Grids back, so it depends on GetCanvas having filled the
 * canvas.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Model;
using Contract.NanoleafLib;
using Newtonsoft.Json;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using Panel = Contract.NanoleafLib.Panel;

namespace Ixtelin.Synapse3.NanoLeafCustomizeView
{
    class CanvasLoader
    {
        /// <summary>
        /// Gap in pixels left before, between and after panels. It is counted per grid cell and is
        /// never scaled.
        /// </summary>
        private const int BORDER_MARGIN = 2;
        /// <summary>
        /// A factor of 1 means the panels keep their own size.
        /// </summary>
        private const double RESIZE_FACTOR = 1d;
        private TopViewModel _topViewModel;
        private NanoleafHttpClient _nanoleafHttpClient;
        private Controller _bridge;
        private Canvas _canvas;
        private double _totalBorderMarginAlongHeight, _panelsTotalHeight;
        private double _totalBorderMarginAlongWidth, _panelsTotalWidth;
        /// <summary>
        /// _resizeFactor stays 0 until CalculateResizeFactor runs, and panel sizes are divided by
        /// it, so the steps in GetCanvas must keep their order. The two margins are written per
        /// panel by LoadPanelsInCanvas and read by AddPanel.
        /// </summary>
        private double _resizeFactor = 0, _xMargin = 0, _yMargin;

        string imageSourcePath = "pack://application:,,,/Ixtelin.771_0_1.TopView;component/Images/canvas_customize.png";

        public CanvasLoader(TopViewModel topViewModel)
        {
            _topViewModel = topViewModel;
            Initialize();
        }
        private void Initialize()
        {
            _canvas = new Canvas();
            _nanoleafHttpClient = new NanoleafHttpClient();
        }

        public Canvas GetCanvas()
        {
            _bridge = GetBridge();
            // With no controller or no panels, the empty canvas is returned and every later step
            // is skipped. This also keeps Min and Max off an empty list.
            if (_bridge?.Panels?.Count > 0)
            {
                RecalculatePanelsCoordinates();
                CalculatePanelsDimensionsToBeFitOnCanvas();
                CalculateResizeFactor();
                RecalculatePanelsWidthAndHeight();
                CalculateCanvasDimensions();
                LoadPanelsInCanvas();
            }
            return _canvas;
        }

        /// <summary>
        /// Moves the layout so the smallest X and Y become 0; panels at X 100 and 250 end up at 0
        /// and 150. The margin counts and Canvas offsets computed later assume coordinates start at
        /// zero.
        /// </summary>
        private void RecalculatePanelsCoordinates()
        {
            int minX = _bridge.Panels.Min(x => x.X);
            int minY = _bridge.Panels.Min(x => x.Y);

            for (int i = 0; i < _bridge.Panels.Count; i++)
            {
                _bridge.Panels[i].X = _bridge.Panels[i].X - minX;
                _bridge.Panels[i].Y = _bridge.Panels[i].Y - minY;
            }
        }

        private void RecalculatePanelsWidthAndHeight()
        {
            //To resize the panles when upper/lower limit of canvas is crossed; the margins are not scaled
            if (_resizeFactor != RESIZE_FACTOR)
            {
                // Only the panel part is shrunk and the margins are added back. For example, 458
                // with factor 458/292 gives 450/1.57 + 8, about 295.
                _panelsTotalWidth = (_panelsTotalWidth - _totalBorderMarginAlongWidth) / _resizeFactor + _totalBorderMarginAlongWidth;
                _panelsTotalHeight = (_panelsTotalHeight - _totalBorderMarginAlongHeight) / _resizeFactor + _totalBorderMarginAlongHeight;
            }
        }

        /// <summary>
        /// A factor above 1 shrinks the layout, and the axis with the larger ratio decides it.
        /// Margins are left out because they are never scaled. Width 458 into 300 with an 8 margin
        /// gives 458/292, about 1.57.
        /// </summary>
        private void CalculateResizeFactor()
        {
            //If new Panel's dimensions to be equal to canvas Dimensions
            if (_panelsTotalWidth > _topViewModel.CanvasWidth || _panelsTotalHeight > _topViewModel.CanvasHeight)
            {
                // Each ratio compares the full total, margins included, with the space the canvas
                // has left after its margins.
                double widthRatio = _panelsTotalWidth / (_topViewModel.CanvasWidth - _totalBorderMarginAlongWidth);
                double heightRatio = _panelsTotalHeight / (_topViewModel.CanvasHeight - _totalBorderMarginAlongHeight);
                if (widthRatio >= heightRatio)
                    _resizeFactor = widthRatio;
                else
                    _resizeFactor = heightRatio;
            }
            else
                _resizeFactor = RESIZE_FACTOR;
        }
        private void CalculatePanelsDimensionsToBeFitOnCanvas()
        {
            int minX = _bridge.Panels.Min(x => x.X);
            int maxX = _bridge.Panels.Max(x => x.X) - minX;
            // One gap per panel-wide cell spanned, plus one edge gap. With side 150 and a span of
            // 150, ceil(300/150) + 1 = 3 gaps, which is 6 pixels, for a total of 306. minX is
            // already 0 after the shift, so adding it changes nothing.
            _totalBorderMarginAlongWidth = BORDER_MARGIN * (Math.Ceiling((double)(maxX + _bridge.PanelSideLenght) / _bridge.PanelSideLenght) + 1);
            _panelsTotalWidth = maxX + _bridge.PanelSideLenght + _totalBorderMarginAlongWidth + minX;

            int minY = _bridge.Panels.Min(x => x.Y);
            int maxY = _bridge.Panels.Max(x => x.Y) - minY;
            _totalBorderMarginAlongHeight = BORDER_MARGIN * (Math.Ceiling((double)(maxY + _bridge.PanelSideLenght) / _bridge.PanelSideLenght) + 1);
            _panelsTotalHeight = maxY + _bridge.PanelSideLenght + _totalBorderMarginAlongHeight + minY;
        }

        private void CalculateCanvasDimensions()
        {
            // Uses the measured total where it fits, otherwise the view model's limit.
            _canvas.Width = (_panelsTotalWidth <= _topViewModel.CanvasWidth) ? _panelsTotalWidth : _topViewModel.CanvasWidth;
            _canvas.Height = (_panelsTotalHeight <= _topViewModel.CanvasHeight) ? _panelsTotalHeight : _topViewModel.CanvasHeight;
        }

        private void LoadPanelsInCanvas()
        {
            var rowWisePanelDictionary = GetRowWisePanelsDictionary();
            _xMargin = 0;
            _yMargin = 0;
            // Rows go in ascending Y and panels within a row in ascending X. This sets the order
            // of the Grids among the canvas children, and so their drawing order.
            foreach (var panelRow in rowWisePanelDictionary)
            {
                var rowWisePanels = panelRow.Value.OrderBy(o => o.X).ToList();
                foreach (var panel in rowWisePanels)
                {
                    // The margin counts the grid cells before the panel plus one edge gap. X 300
                    // with side 150 is cell 2, so the margin is 2*2 + 2 = 6 pixels. Both values
                    // are stored in fields that AddPanel reads right after.
                    _xMargin = (BORDER_MARGIN) * (Math.Floor((double)(panel.X / _bridge.PanelSideLenght))) + BORDER_MARGIN;
                    _yMargin = (BORDER_MARGIN) * (Math.Floor((double)(panel.Y / _bridge.PanelSideLenght))) + BORDER_MARGIN;
                    AddPanel(panel);
                }
            }
        }

        /// <summary>
        /// Panels whose Y is exactly equal form one row, keyed by Y and ordered from lowest to
        /// highest. Panels with nearby but different Y values form separate rows.
        /// </summary>
        private IOrderedEnumerable<KeyValuePair<int, List<Panel>>> GetRowWisePanelsDictionary()
        {
            var rowWisePanelDictionary = new Dictionary<int, List<Panel>>();
            foreach (Panel panel in _bridge.Panels)
            {
                if (rowWisePanelDictionary.ContainsKey(panel.Y))
                {
                    rowWisePanelDictionary[panel.Y].Add(panel);
                }
                else
                {
                    rowWisePanelDictionary.Add(panel.Y, new List<Panel>() { panel });
                }
            }
            return rowWisePanelDictionary.OrderBy(r => r.Key);
        }

        private void AddPanel(Panel panel)
        {
            // The Grid, border, rectangle and image all carry the name Panel_ plus the panel ID.
            // GetButtonGroup uses the Grid's name as the button key.
            var grid = new Grid() { Name = string.Format("Panel_{0}", panel.ID) };
            var panelBorder = new Border()
            {
                Name = string.Format("Panel_{0}", panel.ID),
                Width = _bridge.PanelSideLenght / _resizeFactor,
                Height = _bridge.PanelSideLenght / _resizeFactor,
                Style = _topViewModel.BorderStyle
            };
            var panelRect = new Rectangle
            {
                Style = _topViewModel.RectangleStyle,
                Width = _bridge.PanelSideLenght / _resizeFactor,
                Height = _bridge.PanelSideLenght / _resizeFactor,
                Name=string.Format("Panel_{0}", panel.ID)
            };
            var panelImage = new System.Windows.Controls.Image()
            {
                Width = _bridge.PanelSideLenght / _resizeFactor,
                Height = _bridge.PanelSideLenght / _resizeFactor,
                Source = new BitmapImage(new Uri(imageSourcePath)),
                Name = string.Format("Panel_{0}", panel.ID)
            };
            // Later children draw on top, so the image covers the rectangle; the border's style
            // (BlockView) raises it above both.
            grid.Children.Add(panelBorder);
            grid.Children.Add(panelRect);
            grid.Children.Add(panelImage);
            // Y is measured from the canvas bottom, so a larger Y places the panel higher.
            // Coordinates are scaled, but the margin is added unscaled.
            Canvas.SetBottom(grid, panel.Y / _resizeFactor + _yMargin);
            Canvas.SetLeft(grid, panel.X / _resizeFactor + _xMargin);
            _canvas.Children.Add(grid);
        }

        /// <summary>
        /// Asks the controller afresh on each GetCanvas call.
        /// </summary>
        private Controller GetBridge()
        {
            return _nanoleafHttpClient.GetController();
        }

        /// <summary>
        /// Call this after GetCanvas, because one button is made per Grid on the canvas. The
        /// first button in the JSON is the template and is removed from the first group. That group
        /// must therefore hold it at index 0.
        /// </summary>
        internal ObservableCollection<ButtonGroup> GetButtonGroup(string btnGroupListJson)
        {
            var buttonGroup = JsonConvert.DeserializeObject<ObservableCollection<ButtonGroup>>(btnGroupListJson);
            var buttonModel = buttonGroup.SelectMany(b => b.ButtonList).FirstOrDefault();
            buttonGroup.FirstOrDefault().ButtonList.RemoveAt(0);
            // Each Grid child gets its own deep copy of the template, so the buttons share no
            // state.
            foreach (var child in _canvas.Children)
            {
                if (child is Grid)
                {
                    var button = (ButtonModel)UtilityFunctions.DeepCopy(buttonModel);
                    string btnKey = ((Grid)child).Name;
                    button.ButtonKey = btnKey;
                    button.AssignmentValue = btnKey;
                    buttonGroup.FirstOrDefault().ButtonList.Add(button);
                }
            }
            // Keys are sorted as text, so Panel_10 comes before Panel_2.
            buttonGroup.FirstOrDefault().ButtonList = buttonGroup.FirstOrDefault().ButtonList.OrderBy(x => x.ButtonKey).ToList();
            return buttonGroup;
        }
    }
}
