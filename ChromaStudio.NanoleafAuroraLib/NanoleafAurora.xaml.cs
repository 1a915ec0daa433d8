/*
 * Renders a panel-based lighting device as a WPF user control on an editing canvas.
 * IntializeDevice turns a Controller's panel coordinates into positioned, rotated Path elements,
 * sizes the control to a 40-unit grid, and tags each LED path with a row, column and tag number.
 * The attached LED values on those paths (row, column, selection, mapping, current effect) are the
 * shared state that the selection, effect, preset and undo/redo methods read and write, so
 * IntializeDevice must run before them. Selection tools set IsSelectedProperty and a z-index of 0
 * for plain, 1 for mapped and 2 for selected paths; effect methods then store effects on selected
 * paths and mark them mapped. While the control is loaded, a polling loop on the UI thread fetches
 * frames from the lighting client and paints matching paths until unloading cancels it.
 */
using Contract.Common;
using Contract.LightingEffectsLib;
using Contract.NanoleafLib;
using Ixtelin.Synapse3.ButtonPresets;
using Ixtelin.Synapse3.ChromaStudio.ChromaUtilities;
using Ixtelin.Synapse3.ChromaStudio.ControlInterface;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.CS.Common;
using Ixtelin.Synapse3.CustomProperties;
using Ixtelin.Synapse3.EffectPropertiesBase;
using Ixtelin.Synapse3.Logging;
using Ixtelin.Synapse3.PresetGroups;
using Ixtelin.Synapse3.PreviewEffectUtilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using Color = System.Windows.Media.Color;
using Panel = System.Windows.Controls.Panel;

namespace ChromaStudio.NanoleafAuroraLib
{
    /// <summary>
    /// Interaction logic for NanoleafAurora.xaml
    /// </summary>
    public partial class NanoleafAurora : UserControl, ControlInterface, IControlInterface2
    {
        /// <summary>
        /// Device identity. Its Product_ID is compared by checkAllSelected, CheckPreset and
        /// getQuickSelection so that calls meant for another product leave this control untouched.
        /// </summary>
        DeviceInfo deviceInfo;
        /// <summary>
        /// Together with Product_ID, selects the plugged device in GetFrame and the device entries
        /// AssignEffectToLED reacts to. It is also reported by getQuickSelection and GetProperties.
        /// </summary>
        uint regionId;
        /// <summary>
        /// Controller captured in IntializeDevice before its points are converted.
        /// AssignCanvasTopToAllPath and AssignDependecyPropertiesValues read its panel positions
        /// and side length to derive each LED's row and column.
        /// </summary>
        Controller _strip;
        /// <summary>
        /// Deferred LINQ query built in IntializeDevice. Because Where is deferred, its filter runs
        /// again on every enumeration, so the LED flags it tests are read fresh each time. It is
        /// null until IntializeDevice has run with at least one panel.
        /// </summary>
        private IEnumerable<Path> allDeviceLED_LEDProperty;
        private readonly LightingsHub _lighitngClient;
        /// <summary>
        /// Cancels the frame polling loop. DeviceLoaded replaces it with a new source on each load,
        /// and DeviceUnloaded cancels it, disposes it and sets it to null.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Canvas size of one panel in the converted layout. ConvertPointsToUI scales coordinates
        /// so that one side length maps to PANEL_WIDTH and one panel height step maps to
        /// PANEL_HEIGHT. AssignWidthHeightBasedOnPanels adds one panel size to the extents so the
        /// last panel fits inside the control.
        /// </summary>
        private const int PANEL_WIDTH = 133;
        private const int PANEL_HEIGHT = 115;
        /// <summary>
        /// Extents of the converted panel coordinates, filled in by CheckMinAndMaxRowCol. All four
        /// start at 0 and only widen, so the origin always lies inside the measured area.
        /// </summary>
        private double maxRow;
        private double maxCol;
        private double minRow;
        private double minCol;

        private double xFactor;
        private double yFactor;
        private double sideLengthFactor;
        /// <summary>
        /// Row/column pairs appended in tag order by AssignDependecyPropertiesValues. GetAllLEDs
        /// and getQuickSelection build the full LED list from it.
        /// </summary>
        private IList<Tuple<int, int>> rowCol = new List<Tuple<int, int>>();
        /// <summary>
        /// Latest selection rectangle reported through the static size-changed event. SelectLED
        /// treats a zero-size rectangle as a plain click.
        /// </summary>
        Rectangle _chromaStudioSelectionRectangle;

        /// <summary>
        /// Device identity is applied before anything else, so the attached product values exist
        /// before load. The handler subscribed here is removed on unload and subscribed again on
        /// load.
        /// </summary>
        public NanoleafAurora(DeviceInfo deviceInfo)
        {
            InitializeComponent();
            UpdateDeviceDetails(deviceInfo);
            _lighitngClient = LightingsHub.Instance();
            Loaded += DeviceLoaded;
            Unloaded += DeviceUnloaded;
            UtilityFunctions.ChromaStudioSelectionRectangleSizeChanged += UtilityFunctionsOnChromaStudioSelectionRectangleSizeChanged;
        }

        /// <summary>
        /// Only stores the reference. SelectLED reads its size later to choose between hit testing
        /// and rectangle testing.
        /// </summary>
        private void UtilityFunctionsOnChromaStudioSelectionRectangleSizeChanged(Rectangle chromaStudioSelectionRectangle)
        {
            _chromaStudioSelectionRectangle = chromaStudioSelectionRectangle;
        }

        /// <summary>
        /// Writes the identity both onto this control and onto the inner container.
        /// AssignEffectToLED and ResetKeyboardControl later read ProductId, type, name and handle
        /// back from the container, and ResetKeyboardControl reads EditionID from this control.
        /// </summary>
        public void UpdateDeviceDetails(DeviceInfo deviceInfo)
        {
            this.deviceInfo = deviceInfo;
            SetValue(LED.ProductId, this.deviceInfo.Product_ID);
            SetValue(LED.EditionID, this.deviceInfo.Edition_ID);
            SetValue(LED.ProductType, this.deviceInfo.Type);
            SetValue(LED.ProductName, this.deviceInfo.Name);
            SetValue(LED.ProductHandle, this.deviceInfo.Handle);

            Product_NanoleafAurora.SetValue(LED.ProductId, this.deviceInfo.Product_ID);
            Product_NanoleafAurora.SetValue(LED.EditionID, this.deviceInfo.Edition_ID);
            Product_NanoleafAurora.SetValue(LED.ProductType, this.deviceInfo.Type);
            Product_NanoleafAurora.SetValue(LED.ProductName, this.deviceInfo.Name);
            Product_NanoleafAurora.SetValue(LED.ProductHandle, this.deviceInfo.Handle);
        }

        /// <summary>
        /// Removes the static event handler so the static event stops referencing this control. It
        /// then stops the polling loop; the null check lets a second unload pass without error.
        /// </summary>
        private void DeviceUnloaded(object sender, RoutedEventArgs e)
        {
            UtilityFunctions.ChromaStudioSelectionRectangleSizeChanged -= UtilityFunctionsOnChromaStudioSelectionRectangleSizeChanged;
            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = null;
            }
        }

        /// <summary>
        /// Loaded can fire more than once for the same control. Removing the handler before adding
        /// it leaves exactly one subscription, whether or not the constructor's subscription is
        /// still in place.
        /// </summary>
        private void DeviceLoaded(object sender, RoutedEventArgs e)
        {
            UtilityFunctions.ChromaStudioSelectionRectangleSizeChanged -= UtilityFunctionsOnChromaStudioSelectionRectangleSizeChanged;
            UtilityFunctions.ChromaStudioSelectionRectangleSizeChanged += UtilityFunctionsOnChromaStudioSelectionRectangleSizeChanged;
            try
            {
                // A fresh source is needed because unloading disposed and cleared the previous
                // one.
                _cancellationTokenSource = new CancellationTokenSource();
                var token = _cancellationTokenSource.Token;
                // The worker task only marshals back to the dispatcher. The loop itself runs on
                // the UI thread, and its awaits release the dispatcher between frames, which lets
                // it set Fill on the paths directly.
                Task.Factory.StartNew(() =>
                {
                    Dispatcher.Invoke(async () =>
                    {
                        await GetFrame(token);
                    });
                });
            }
            catch (Exception ex)
            {
                RzLogger.WriteLine("Exception in Device loaded of Nanoleaf Aurora: "+ex);
            }
        }

        /// <summary>
        /// Repeats: look up the plugged device, fetch a frame from the lighting client, color each
        /// matching LED path, then wait one preview frame time. It ends on cancellation, when the
        /// device is no longer plugged in, or when a frame comes back null; only the null frame is
        /// logged.
        /// </summary>
        private async Task GetFrame(CancellationToken token)
        {
            while (true)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }
                // The device is looked up again on every pass. Unplugging the device ends the loop
                // on the next iteration instead of fetching frames for a missing device.
                var device = ApplicationSetting.GetApplicationSettingInstance().PlugedDevices.FirstOrDefault(x => x.Product_ID == deviceInfo.Product_ID && x.RegionId == regionId);

                if (device == null)
                {
                    return;
                }
                var frame = await _lighitngClient.GetFrame(device.ConvertDevice());
                if (frame == null)
                {
                    RzLogger.WriteLine("Nanoleaf aurora GetFrame: frame is null");
                    return;
                }

                foreach (var pixel in frame)
                {
                    // A pixel is matched to a tagged LED path by its row and column, which
                    // AssignDependecyPropertiesValues assigned. Pixels with no matching path are
                    // skipped.
                    var path = Product_NanoleafAurora.FindVisualChildren<Path>().Where(c => Convert.ToBoolean(c.GetValue(LED.IsLEDProperty)) && Convert.ToInt16(c.GetValue(LED.TagNumber)) != -1 && Convert.ToInt16(c.GetValue(LED.Row)) == pixel.Row && Convert.ToInt16(c.GetValue(LED.Column)) == pixel.Col);
                    if(path != null && path.Any())
                    {
                        var color = new SolidColorBrush();
                        color.Color = System.Windows.Media.Color.FromArgb(pixel.Color.Alpha, pixel.Color.Red, pixel.Color.Green, pixel.Color.Blue);
                        // Only the first matching path is painted, using the pixel's alpha as well
                        // as its RGB values.
                        path.FirstOrDefault().Fill = color;
                    }
                }
                // Paces the loop to the shared preview frame time. Cancellation is seen at the top
                // of the next pass.
                await Task.Delay(PreviewDelegate.FrameTime);
            }
        }

        /// <summary>
        /// Builds the visual layout from a Controller. The order of steps matters: clear the
        /// container, convert coordinates, add the background, add one Path per panel while
        /// tracking extents, size the control, then assign Canvas.Top and the row/column/tag
        /// values, which need the final container height.
        /// </summary>
        public void IntializeDevice<T>(int counter,T strip)
        {
            int layoutRow = 1;
            var controller = strip as Controller;
            // The copy is taken before ConvertPointsToUI changes the controller's panels in place.
            _strip = controller != null ? controller.DeepCopy() : null;
            if (controller.Panels.Count > 0)
            {
                // Clearing first means a repeated initialization replaces the old layout instead
                // of adding to it.
                Product_NanoleafAurora.Children.Clear();
                ConvertPointsToUI(controller);

                // The background is added first. AssignWidthHeightBasedOnPanels and
                // toggleHoverStyle later take the first Rectangle child as this background.
                Rectangle background = (Rectangle)TryFindResource("backgroundPath");
                background.Name = "backgroundPath";
                Product_NanoleafAurora.Children.Add(background);

                for (int i = 0; i < controller.Panels.Count; i++)
                {
                    Path panel = (Path)TryFindResource("PathPanel");
                    // AssignDependecyPropertiesValues parses the panel ID back out of this name by
                    // dropping the six-character prefix.
                    panel.Name = "PANEL_" + controller.Panels[i].ID;
                    Canvas.SetLeft(panel, controller.Panels[i].X);
                    // Panels are anchored by Bottom because panel Y grows upward.
                    // AssignCanvasTopToAllPath later converts Bottom into a Top value.
                    Canvas.SetBottom(panel, controller.Panels[i].Y);

                    RotateTransform rt = new RotateTransform();
                    // O is used as the rotation in degrees. A RotateTransform without a center
                    // turns the path around its own top-left corner. As a render transform it does
                    // not change layout, so the bounding-box tests in the selection methods use
                    // the unrotated box.
                    rt.Angle = controller.Panels[i].O;

                    TransformGroup transform = new TransformGroup();
                    transform.Children.Add(rt);

                    panel.RenderTransform = transform;
                    CheckMinAndMaxRowCol(controller.Panels[i]);
                    Product_NanoleafAurora.Children.Add(panel);
                    layoutRow++;
                }
                // Must run before AssignCanvasTopToAllPath, because the Top computation reads the
                // container height set here.
                AssignWidthHeightBasedOnPanels();
                // Only LED paths whose TagNumber is not -1 are kept. Every later query applies the
                // same TagNumber filter.
                allDeviceLED_LEDProperty = Product_NanoleafAurora.FindVisualChildren<Path>().Where(c => Convert.ToBoolean(c.GetValue(LED.IsLEDProperty)) && Convert.ToInt16(c.GetValue(LED.TagNumber)) != -1);
                AssignCanvasTopToAllPath(controller);
            }
        }

        /// <summary>
        /// Sizes the control, the container and the background rectangle to the panel extents plus
        /// one panel size, then rounds each dimension up to a multiple of 40. For example, maxCol
        /// 266 and minCol 0 give 266 + 133 = 399, so the width becomes 400.
        /// </summary>
        private void AssignWidthHeightBasedOnPanels()
        {
            Rectangle largeRect = Product_NanoleafAurora.Children.OfType<Rectangle>().FirstOrDefault();
            var height = maxRow - minRow + PANEL_HEIGHT;
            var width = maxCol - minCol + PANEL_WIDTH;

            // 399 % 40 = 39, so 1 is added to reach 400. An exact multiple such as 400 gives a
            // remainder of 0, so a full 40 is added and the width becomes 440.
            var modWidth = width % 40;
            width += (40 - modWidth);
            modWidth = height % 40;
            height += (40 - modWidth);
            Width = Product_NanoleafAurora.Width = largeRect.Width = width;
            Height = Product_NanoleafAurora.Height = largeRect.Height = height;
        }

        /// <summary>
        /// Widens the extents with one converted panel position. X feeds the column bounds and Y
        /// feeds the row bounds.
        /// </summary>
        private void CheckMinAndMaxRowCol(Contract.NanoleafLib.Panel panel)
        {
            if(maxCol < panel.X)
            {
                maxCol = panel.X;
            }
            if(maxRow < panel.Y)
            {
                maxRow = panel.Y;
            }
            if(minCol > panel.X)
            {
                minCol = panel.X;
            }
            if(minRow > panel.Y)
            {
                minRow = panel.Y;
            }
        }

        /// <summary>
        /// Derives an LED's row and column from its panel's position in _strip, using half the side
        /// length as the column width and √3/4 of the side length as the row height. Rows count
        /// down from the top, using layoutRow from AssignCanvasTopToAllPath. It then stores row,
        /// column and tag on the path and records the pair in rowCol.
        /// </summary>
        private void AssignDependecyPropertiesValues(int tagCounter, int layoutRow, int layoutCol, Path panel)
        {
            // Expects a name made of the PANEL_ prefix and a panel ID, as set in IntializeDevice;
            // the ID is then looked up in _strip.
            int id = Convert.ToInt32(panel.Name.Substring(6));
            var IDPanel = _strip.Panels.FirstOrDefault(x => x.ID.Equals(id));
            var width = _strip.PanelSideLenght / 2f;
            var heght = (Math.Sqrt(3) * _strip.PanelSideLenght / 4);
            // For a side length of 150, the row height is about 64.95. With layoutRow 3, a panel
            // at Y 0 gives 3 − 0 − 1 = 2, and a panel at Y 130 gives (int)(135/64.95) = 2, so row
            // 3 − 2 − 1 = 0, the top row. The +5 absorbs small offsets, for example Y −3 still
            // truncates to 0.
            var row = layoutRow - ((int)((IDPanel.Y + 5) / heght)) - 1;
            // Columns step by half a side length. For a side length of 150, X 75 gives
            // (int)(80/75) = 1.
            var col = (int)((IDPanel.X + 5) / width);
            panel.SetValue(LED.Row, row);
            panel.SetValue(LED.Column, col);
            panel.SetValue(LED.TagNumber, tagCounter);
            rowCol.Add(Tuple.Create(row, col));
        }

        /// <summary>
        /// Assigns Canvas.Top and then the row, column and tag to every LED path. Tag numbers start
        /// at 0 and follow the query's enumeration order.
        /// </summary>
        private void AssignCanvasTopToAllPath(Controller controller)
        {
            int tagCounter = 0;
            int layoutRow = 0;
            int layoutCol = 0;
            int row = 0;
            int col = 0;
            // Finds the largest X and Y among the panels in _strip. Both start at 0, so negative
            // positions never raise them.
            for (int i = 0; i < _strip.Panels.Count; i++)
            {
                col = Math.Max(col, _strip.Panels[i].X);
                row = Math.Max(row, _strip.Panels[i].Y);
            }
            var width = _strip.PanelSideLenght / 2f;
            var heght = (Math.Sqrt(3) * _strip.PanelSideLenght / 4);
            // Row count from the largest Y. For a side length of 150 and a maximum Y of 130,
            // (int)(135/64.95 + 1) = 3, so the rows run 0 to 2.
            layoutRow = (int)(((row) + 5) / heght + 1);
            layoutCol = (int)(((col) + 5) / width + 1);
            foreach (var pnl in allDeviceLED_LEDProperty)
            {
                // Converts the bottom anchor into a top offset. A container height of 240, Bottom
                // 115 and a path height of 115 give Top 240 − 230 = 10.
                Canvas.SetTop(pnl, this.Product_NanoleafAurora.Height - (Canvas.GetBottom(pnl) + pnl.Height));
                var intLeft = Convert.ToInt32(Math.Floor(Canvas.GetLeft(pnl) * 40));
                var intTop = Convert.ToInt32(Math.Floor(Canvas.GetTop(pnl) * 40));
                AssignDependecyPropertiesValues(tagCounter, layoutRow, layoutCol, pnl);
                tagCounter++;
            }
        }

        /// <summary>
        /// Rescales the controller's panel coordinates in place, so one side length becomes
        /// PANEL_WIDTH and one panel height step becomes PANEL_HEIGHT. Divisions are integer
        /// divisions, so results are truncated.
        /// </summary>
        private Controller ConvertPointsToUI(Controller controllerCanvas)
        {
            var heght = (Math.Sqrt(3) * controllerCanvas.PanelSideLenght / 2);
            xFactor = 665d / controllerCanvas.PanelSideLenght;
            sideLengthFactor = 66.5 / controllerCanvas.PanelSideLenght;
            yFactor = 575d / (int)heght;
            foreach (var pnl in controllerCanvas.Panels)
            {
                // For a side length of 150, X 150 becomes 133·150/150 = 133, and X 75 becomes
                // 9975/150 = 66.
                pnl.X = (PANEL_WIDTH * pnl.X) / controllerCanvas.PanelSideLenght;
                // The height step is √3/2 of the side length, cast to int. For a side length of
                // 150 it is about 129.9, cast to 129, so Y 130 becomes 14950/129 = 115.
                pnl.Y = (PANEL_HEIGHT * pnl.Y) / (int)heght;
            }
            // (133·L)/L, which yields 133 for any nonzero length. The controller ends up measured
            // in the same units as PANEL_WIDTH.
            controllerCanvas.PanelSideLenght = (PANEL_WIDTH * controllerCanvas.PanelSideLenght) / controllerCanvas.PanelSideLenght;
            return controllerCanvas;
        }
        #region LEDUtility

        /// <summary>
        /// This function is used to Assign Effect to LED based on Configuration & Region configured
        /// </summary>
        public void AssignEffectToLED(KeyValuePair<Device, List<DeviceCell>> objSingleDevice, EffectRegion objRegion, EffectType objEffectType, Color defaultColor, Object effectToBeApplied)
        {
            // Reacts only to entries whose product ID and region match this control, comparing
            // against the product ID stored on the container.
            if (Convert.ToDouble(Product_NanoleafAurora.GetValue(LED.ProductId)) == objSingleDevice.Key.Product_ID && regionId == objSingleDevice.Key.RegionId)
            {
                // Selects the tagged paths whose row and column appear in the entry's cell list.
                // Paths whose TagNumber is -1 are excluded even when they match.
                foreach (var pnl in Product_NanoleafAurora.Children.OfType<System.Windows.Shapes.Path>().Where(p => objSingleDevice.Value.Any(q => q.Row == Convert.ToInt32(p.GetValue(LED.Row)) && q.Col == Convert.ToInt32(p.GetValue(LED.Column))) && !(Convert.ToInt32(p.GetValue(LED.TagNumber)) == -1)))
                {
                    // Non-LED paths get a fill according to the effect type and region colors. LED
                    // paths are only marked mapped and raised. Both kinds store the effect.
                    if (!Convert.ToBoolean(pnl.GetValue(LED.IsLEDProperty)))
                    {
                        if (objRegion.Colors.Count > 0)
                        {
                            // Block effects with a random color use a fixed color. Otherwise they
                            // use the first region color, or the second one when the first is
                            // marked blank, so a blank first color expects a second color to
                            // exist.
                            if (objEffectType == EffectType.ObjBlock || objEffectType == EffectType.RandomBlock)
                            {
                                if (objRegion.RandomColor)
                                {
                                    // While preview is enabled none of these branches writes a
                                    // fill; only the effect bookkeeping below runs.
                                    if (!ChromaSettings.IsPreviewEnabled)
                                    {
                                        pnl.Fill = new SolidColorBrush(UtilityFunctions.ConvertStringToColor("#00ff00"));
                                    }
                                }
                                else
                                {
                                    //check if color is drawn no color.
                                    if (!objRegion.Colors[0].IsBlank)
                                    {
                                        if (!ChromaSettings.IsPreviewEnabled)
                                        {
                                            pnl.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(objRegion.Colors[0].Red, objRegion.Colors[0].Green, objRegion.Colors[0].Blue));
                                        }
                                    }
                                    else
                                    {
                                        if (!ChromaSettings.IsPreviewEnabled)
                                        {
                                            pnl.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(objRegion.Colors[1].Red, objRegion.Colors[1].Green, objRegion.Colors[1].Blue));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // For other effect types, a blank first color becomes transparent
                                // instead of falling back to the second color.
                                if (objRegion.Colors[0].IsBlank)
                                {
                                    if (!ChromaSettings.IsPreviewEnabled)
                                    {
                                        pnl.Fill = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
                                    }
                                }
                                else
                                {
                                    if (!ChromaSettings.IsPreviewEnabled)
                                    {
                                        pnl.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(objRegion.Colors[0].Red, objRegion.Colors[0].Green, objRegion.Colors[0].Blue));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With no region colors, canned animations take the caller's default
                            // color, random blocks get the fixed color only when RandomColor is
                            // set, and every other type gets the neutral gray that reset methods
                            // also use.
                            if (objEffectType == EffectType.CannedAnimation)
                            {
                                if (!ChromaSettings.IsPreviewEnabled)
                                {
                                    pnl.Fill = new SolidColorBrush(defaultColor);
                                }
                            }
                            else if (objEffectType == EffectType.RandomBlock)
                            {
                                if (objRegion.RandomColor && !ChromaSettings.IsPreviewEnabled)
                                {
                                    pnl.Fill = new SolidColorBrush(UtilityFunctions.ConvertStringToColor("#00ff00"));
                                }
                            }
                            else
                            {
                                if (!ChromaSettings.IsPreviewEnabled)
                                {
                                    pnl.Fill = new SolidColorBrush(UtilityFunctions.ConvertStringToColor("#474747"));
                                }
                            }
                        }
                        // Each matched path stores the result of its own getDeepCopyProperties
                        // call.
                        pnl.SetValue(LED.CurrentEffect, effectToBeApplied.getDeepCopyProperties());
                    }
                    else
                    {
                        // Mapped LED paths sit at z-index 1, between plain paths (0) and selected
                        // paths (2).
                        pnl.SetValue(LED.IsMapped, true);
                        Panel.SetZIndex(pnl, 1);
                        pnl.SetValue(LED.CurrentEffect, effectToBeApplied.getDeepCopyProperties());
                    }
                }
            }
        }

        /// <summary>
        /// This function will check if device is showing proper preset or not
        /// </summary>
        public bool checkAllSelected(UInt32 productId, Presets objPreset)
        {
            // Other products always report true, so only this device's LEDs can make the result
            // false.
            if (productId != deviceInfo.Product_ID)
            {
                return true;
            }
            var LEDs = Product_NanoleafAurora.FindVisualChildren<Path>().Where(p => Convert.ToInt16(p.GetValue(LED.TagNumber)) != -1 && Convert.ToBoolean(p.GetValue(LED.IsLEDProperty)));
            // Returns false as soon as one preset LED that matches a path by row and column is not
            // selected. Preset LEDs with no matching path are ignored, so an empty preset returns
            // true.
            foreach (var objLED in objPreset.LEDs)
            {
                var checkSelected = LEDs.Where(p => Convert.ToInt16(p.GetValue(LED.Row)) == objLED.Row && Convert.ToInt16(p.GetValue(LED.Column)) == objLED.Column && Convert.ToBoolean(p.GetValue(LED.IsLEDProperty))).FirstOrDefault();
                if (checkSelected != null)
                {
                    if (!Convert.ToBoolean(checkSelected.GetValue(LED.IsSelectedProperty)))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// This function checks if LED has been clicked in quick zone selection
        /// </summary>
        public Path CheckClickedLED(double left, double top, Rect selectedArea)
        {
            // Returns the first LED path whose unrotated bounding box, shifted by the device
            // offset, meets the selection area, or null if none does. The search follows
            // visual-tree order, so with overlapping boxes the earliest path wins.
            var allDeviceLED = Product_NanoleafAurora.FindVisualChildren<Path>().Where(c => Convert.ToBoolean(c.GetValue(LED.IsLEDProperty)));
            Path returnValue = null;
            foreach (var ledPath in allDeviceLED)
            {
                var taggedLeft = left + Canvas.GetLeft(ledPath);
                var taggedTop = top + Canvas.GetTop(ledPath);
                Rect rct = new Rect(taggedLeft, taggedTop, ledPath.Width, ledPath.Height);
                if (selectedArea.IntersectsWith(rct) || rct.Contains(selectedArea))
                {
                    returnValue = ledPath;
                    break;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// This function is used to select or deselect all the LEDS on click on SelectAll checkbox
        /// </summary>
        public void CheckEverything(bool isChecked)
        {
            var LEDs = Product_NanoleafAurora.FindVisualChildren<Path>().Where(p => Convert.ToInt16(p.GetValue(LED.TagNumber)) != -1 && Convert.ToBoolean(p.GetValue(LED.IsLEDProperty)));
            if (isChecked)
            {
                LEDs.ToList().ForEach(p => p.SetValue(LED.IsSelectedProperty, false));
            }
            else
            {
                LEDs.ToList().ForEach(p => p.SetValue(LED.IsSelectedProperty, true));
            }
        }

        /// <summary>
        /// This function is called when preset is checked and unchecked.
        /// </summary>
        public void CheckPreset(Presets selectedPreset, PresetGroup selectedGroup, String presetName, Boolean isChecked)
        {
            // Selects or deselects every tagged LED path as a whole; the preset and its name do
            // not narrow the set.
            if (selectedGroup.PresetDevice.Product_ID != deviceInfo.Product_ID)
            {
                return;
            }
            if (isChecked)
            {
                var LEDs = Product_NanoleafAurora.FindVisualChildren<Path>().Where(p => Convert.ToInt16(p.GetValue(LED.TagNumber)) != -1 && Convert.ToBoolean(p.GetValue(LED.IsLEDProperty)));
                LEDs.ToList().ForEach(p => p.SetValue(LED.IsSelectedProperty, true));
            }
            else
            {
                var LEDs = Product_NanoleafAurora.FindVisualChildren<Path>().Where(p => Convert.ToInt16(p.GetValue(LED.TagNumber)) != -1 && Convert.ToBoolean(p.GetValue(LED.IsLEDProperty)));
                LEDs.ToList().ForEach(p => p.SetValue(LED.IsSelectedProperty, false));
            }
        }

        //This function will remove all effects from the selected LEDs
        public void ClearEffects()
        {
            // Acts only on selected tagged paths. Each one loses its effect, selection and
            // mapping. LED paths also get the neutral gray fill while preview is off.
            var LEDs = Product_NanoleafAurora.FindVisualChildren<Path>().Where(z => Convert.ToInt16(z.GetValue(LED.TagNumber)) != -1);
            LEDs.ToList().ForEach(c =>
            {
                if (Convert.ToBoolean(c.GetValue(LED.IsSelectedProperty)))
                {
                    // The effect is reset to an empty string, which the other methods test for, by
                    // string type and empty text, to recognise a path with no effect.
                    c.SetValue(LED.CurrentEffect, string.Empty);
                    c.SetValue(LED.IsSelectedProperty, false);
                    c.SetValue(LED.IsMapped, false);
                    if (Convert.ToBoolean(c.GetValue(LED.IsLEDProperty)) && !ChromaSettings.IsPreviewEnabled)
                    {
                        // The fill goes to the last path in visual-tree order that shares this
                        // path's row, column and tag.
                        Product_NanoleafAurora.FindVisualChildren<Path>().Where(q => Convert.ToInt32(q.GetValue(LED.Column)) == Convert.ToInt32(c.GetValue(LED.Column)) && Convert.ToInt32(q.GetValue(LED.Row)) == Convert.ToInt32(c.GetValue(LED.Row)) && Convert.ToInt32(q.GetValue(LED.TagNumber)) == Convert.ToInt32(c.GetValue(LED.TagNumber))).LastOrDefault().Fill = new SolidColorBrush(UtilityFunctions.ConvertStringToColor("#474747"));
                    }
                }
            });
        }

        /// <summary>
        /// This function is used to get all LED's
        /// </summary>
        public List<DeviceLED> GetAllLEDs(DeviceInfo objDevice)
        {
            // Builds the list from rowCol in tag order, each entry with a transparent color. The
            // DeviceInfo argument does not affect the result.
            List<DeviceLED> LEDs = new List<DeviceLED>();
            foreach (var tuple in rowCol)
            {
                LEDs.Add(new DeviceLED(tuple.Item1,tuple.Item2,Colors.Transparent));
            }
            return LEDs;
        }

        /// <summary>
        /// This function is used to get the selected LED Effect
        /// </summary>
        public EffectPropertiesBase getSelectedLEDEffect()
        {
            // Takes the first selected path in visual-tree order. Its effect is returned only when
            // the effect's text is not empty, so a path cleared to an empty string yields null.
            var LEDs = Product_NanoleafAurora.FindVisualChildren<Path>().ToList().FindAll(p => Convert.ToBoolean(p.GetValue(LED.IsSelectedProperty)));
            if (LEDs.Count() > 0)
            {
                if (LEDs[0].GetValue(LED.CurrentEffect).ToString() != string.Empty)
                {
                    return (EffectPropertiesBase)LEDs[0].GetValue(LED.CurrentEffect);
                }
            }
            return null;
        }

        /// <summary>
        /// This function is used for which LED's have been selected by the user.
        /// </summary>
        public DeviceInfo getSelectedLightZones(Object appliedEffect)
        {
            DeviceInfo deviceInfo = null;

            // Collects every selected or mapped path. Returns null when there are none; otherwise
            // it returns a new DeviceInfo converted from this device, filled with those LEDs.
            var LEDs = Product_NanoleafAurora.FindVisualChildren<Path>().Where(c => Convert.ToBoolean(c.GetValue(LED.IsSelectedProperty)) || Convert.ToBoolean(c.GetValue(LED.IsMapped)));
            if (LEDs.Count() > 0)
            {
                deviceInfo = this.deviceInfo.ConvertToDeviceInfo();
                foreach (var ledPath in LEDs)
                {
                    // Selected paths are reported with the effect being applied now. Paths that
                    // are only mapped keep the effect they already store.
                    if (Convert.ToBoolean(ledPath.GetValue(LED.IsSelectedProperty)))
                    {
                        deviceInfo.LEDs.Add(new DeviceLED((Int32)ledPath.GetValue(LED.Row), (Int32)ledPath.GetValue(LED.Column), appliedEffect, Convert.ToBoolean(ledPath.GetValue(LED.IsSelectedProperty)), Convert.ToBoolean(ledPath.GetValue(LED.IsMapped))));
                    }
                    else
                    {
                        deviceInfo.LEDs.Add(new DeviceLED((Int32)ledPath.GetValue(LED.Row), (Int32)ledPath.GetValue(LED.Column), ledPath.GetValue(LED.CurrentEffect), Convert.ToBoolean(ledPath.GetValue(LED.IsSelectedProperty)), Convert.ToBoolean(ledPath.GetValue(LED.IsMapped))));
                    }
                }
            }
            return deviceInfo;
        }

        /// <summary>
        /// This function will highlight all the LED's which are of same type and color(Apply By Effect Functionality)
        /// </summary>
        public void HighlightSameEffectLED(Path selectedLED)
        {
            // Selects every LED path whose stored effect compares equal to the given path's
            // effect, raising it to z-index 2. It never deselects: unmatched mapped paths drop to
            // 1, and paths without an effect drop to 0.
            var LEDs = Product_NanoleafAurora.FindVisualChildren<Path>().Where(z => Convert.ToInt16(z.GetValue(LED.TagNumber)) != -1 && Convert.ToBoolean(z.GetValue(LED.IsLEDProperty)));

            LEDs.ToList().ForEach(c =>
            {
                if (c.GetValue(LED.CurrentEffect).GetType() != typeof(string) && c.GetValue(LED.CurrentEffect).ToString() != string.Empty)
                {
                    if ((c.GetValue(LED.CurrentEffect) as EffectPropertiesBase).Compare(selectedLED.GetValue(LED.CurrentEffect), false))
                    {
                        c.SetValue(LED.IsSelectedProperty, true);
                        Panel.SetZIndex(c, 2);
                    }
                    else
                    {
                        if (Convert.ToBoolean(c.GetValue(LED.IsMapped)))
                        {
                            Panel.SetZIndex(c, 1);
                        }
                    }
                }
                else
                {
                    Panel.SetZIndex(c, 0);
                }
            });
        }

        /// <summary>
        /// This function will remove all the selections over all LED's
        /// </summary>
        public void RemoveSelection()
        {
            var LEDs = Product_NanoleafAurora.FindVisualChildren<Path>().Where(z => Convert.ToInt16(z.GetValue(LED.TagNumber)) != -1 && Convert.ToBoolean(z.GetValue(LED.IsLEDProperty)));
            // Ctrl is read once. While it is held nothing changes, so Ctrl clicks add to the
            // current selection. Otherwise every selected LED is deselected and returned to
            // z-index 1 if mapped or 0 if not.
            Boolean CTRLDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            LEDs.ToList().ForEach(c =>
            {
                if (!CTRLDown)
                {
                    if (Convert.ToBoolean(c.GetValue(LED.IsSelectedProperty)))
                    {
                        c.SetValue(LED.IsSelectedProperty, false);

                        if (Convert.ToBoolean(c.GetValue(LED.IsMapped)))
                        {
                            Panel.SetZIndex(c, 1);
                        }
                        else
                        {
                            Panel.SetZIndex(c, 0);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// This function will reset entire canvas
        /// </summary>
        public void ResetCanvas()
        {
            // Clears effect, selection and mapping on every tagged path. LED paths return to
            // z-index 0 and, while preview is off, to the neutral gray fill.
            RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name + Environment.NewLine + "Operation: Resetting Chroma Studio Canvas");
            var LEDs = Product_NanoleafAurora.FindVisualChildren<Path>().Where(z => Convert.ToInt16(z.GetValue(LED.TagNumber)) != -1);

            LEDs.ToList().ForEach(c =>
            {
                if (Convert.ToBoolean(c.GetValue(LED.IsLEDProperty)))
                {
                    Panel.SetZIndex(c, 0);
                }
                c.SetValue(LED.CurrentEffect, string.Empty);
                c.SetValue(LED.IsSelectedProperty, false);
                c.SetValue(LED.IsMapped, false);
                if (Convert.ToBoolean(c.GetValue(LED.IsLEDProperty)) && !ChromaSettings.IsPreviewEnabled)
                {
                    // The fill goes to the first path in visual-tree order with the same tag
                    // number.
                    Product_NanoleafAurora.FindVisualChildren<Path>().Where(q => Convert.ToInt32(q.GetValue(LED.TagNumber)) == Convert.ToInt32(c.GetValue(LED.TagNumber))).FirstOrDefault().Fill = new SolidColorBrush(UtilityFunctions.ConvertStringToColor("#474747"));
                }
            });
        }

        /// <summary>
        /// This function is called when effect is changed and all canvas LED's needs to be updated
        /// </summary>
        public void ResetCnavasDevicesOnChangeEffect(Object effectToBeApplied, SolidColorBrush objBrush)
        {
            // Replaces the effect only on tagged paths that already carry a non-empty effect, so
            // paths without an effect keep none.
            var LEDs = Product_NanoleafAurora.FindVisualChildren<Path>().Where(z => Convert.ToInt16(z.GetValue(LED.TagNumber)) != -1 && z.GetValue(LED.CurrentEffect) != null);
            LEDs.ToList().ForEach(c =>
            {
                {
                    if (c.GetValue(LED.CurrentEffect).ToString() != string.Empty)
                    {
                        // Calls getDeepCopyProperties once per path, whereas
                        // UpdateEffectOnLightZone calls it once and stores that one result on
                        // every selected path.
                        c.SetValue(LED.CurrentEffect, effectToBeApplied.getDeepCopyProperties());
                        if (Convert.ToBoolean(c.GetValue(LED.IsLEDProperty)))
                        {
                            var q = Product_NanoleafAurora.FindVisualChildren<Path>().Where(q1 => Convert.ToInt32(q1.GetValue(LED.TagNumber)) == Convert.ToInt32(c.GetValue(LED.TagNumber))).FirstOrDefault();
                            if (q != null && !ChromaSettings.IsPreviewEnabled)
                            {
                                // Every repainted path shares the same brush instance passed in by
                                // the caller.
                                q.Fill = objBrush;
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// This function is used to get Keyboard Control Values.
        /// </summary>
        public DeviceInfo ResetKeyboardControl()
        {
            DeviceInfo objDevice = null;
            var LEDs = Product_NanoleafAurora.FindVisualChildren<Path>().Where(z => Convert.ToInt16(z.GetValue(LED.TagNumber)) != -1);
            // Returns null when no LED has CTRl_Selected set. Otherwise it builds a DeviceInfo
            // from the identity values stored on the controls, listing each such LED with its
            // current effect.
            if (allDeviceLED_LEDProperty.Where(p => Convert.ToBoolean(p.GetValue(LED.CTRl_Selected))).Count() > 0)
            {
                objDevice = new DeviceInfo();
                objDevice.Product_ID = Convert.ToUInt16(Product_NanoleafAurora.GetValue(LED.ProductId));
                objDevice.Handle = Convert.ToInt64(Product_NanoleafAurora.GetValue(LED.ProductHandle));
                // EditionID is read from this control, while the other values are read from the
                // container; UpdateDeviceDetails writes the same values to both.
                objDevice.Edition_ID = Convert.ToUInt16(GetValue(LED.EditionID));
                objDevice.Type = Convert.ToUInt16(Product_NanoleafAurora.GetValue(LED.ProductType));
                objDevice.Name = Product_NanoleafAurora.GetValue(LED.ProductName).ToString();
                objDevice.LEDs = new List<DeviceLED>();
                foreach (var ledPath in allDeviceLED_LEDProperty.Where(c => Convert.ToBoolean(c.GetValue(LED.CTRl_Selected))))
                {
                    objDevice.LEDs.Add(new DeviceLED((Int32)ledPath.GetValue(LED.Row), (Int32)ledPath.GetValue(LED.Column), ledPath.GetValue(LED.CurrentEffect)));
                }
            }
            // Runs whether or not a result was built. It clears IsPartofSelection on every tagged
            // path, which is the flag SelectLED uses to toggle an LED only once while Ctrl is
            // held.
            LEDs.ToList().ForEach(c =>
            {
                c.SetValue(LED.IsPartofSelection, false);
            });
            return objDevice;
        }

        /// <summary>
        /// This function is used to check if child LED path is inside the select rectangle or not
        /// </summary>
        private bool CheckIfChildIsInsideParent(Rect rect1, Path path, Rect rect2, double rotation)
        {
            var rect2Clone = RotatedRect(rect1, 0.0);
            if (rect1.Width == 0)
            {
                rect1.Width = 1;
            }
            if (rect1.Height == 0)
            {
                rect1.Height = 1;
            }
            var rect2CloneChild = path.Data.Clone();
            var centerX = (rect2.Left + rect2.Right) / 2;
            var centerY = (rect2.Top + rect2.Bottom) / 2;
            rect2CloneChild.Transform = new RotateTransform(rotation, centerX, centerY);
            var intersect1 = rect2Clone.FillContainsWithDetail(rect2CloneChild);
            var intersect2 = rect2CloneChild.FillContainsWithDetail(rect2Clone);

            var matchedLocation = rect2CloneChild.FillContains(rect2Clone);
            var matchedLocationChild = rect2CloneChild.FillContains(rect2CloneChild);
            var matchedTopleft = rect2CloneChild.FillContains(rect1.TopLeft);
            return matchedLocationChild || matchedLocation || matchedTopleft || intersect1 == IntersectionDetail.Intersects || intersect1 == IntersectionDetail.FullyContains || intersect1 == IntersectionDetail.FullyInside ||
                intersect2 == IntersectionDetail.Intersects || intersect2 == IntersectionDetail.FullyContains || intersect2 == IntersectionDetail.FullyInside;
        }
        private static Geometry RotatedRect(Rect rect, double rotation)
        {
            var centerX = (rect.Left + rect.Right) / 2;
            var centerY = (rect.Top + rect.Bottom) / 2;
            return new RectangleGeometry { Rect = rect, Transform = new RotateTransform(rotation, centerX, centerY) };
        }

        /// <summary>
        /// This function will select LED.
        /// </summary>
        public void SelectLED(double left, double top, Rect selectedArea)
        {
            // Updates the selection of every LED against the current click or drag area. A
            // zero-size selection rectangle means a click and is hit-tested against the path
            // geometry at the mouse position. Any other size uses the path's unrotated bounding
            // box shifted by the device offset.
            foreach (var ledPath in allDeviceLED_LEDProperty)
            {
                Boolean containsPoint = false;
                // With no rectangle received yet, both comparisons are against null and false, so
                // the bounding-box test is used.
                if (_chromaStudioSelectionRectangle?.Height == 0 && _chromaStudioSelectionRectangle?.Width == 0)
                {
                    if (VisualTreeHelper.HitTest(ledPath, Mouse.GetPosition(ledPath)) != null)
                    {
                        containsPoint = true;
                    }
                }
                else
                {
                    var taggedLeft = left + Canvas.GetLeft(ledPath);
                    var taggedTop = top + Canvas.GetTop(ledPath);
                    Rect rct = new Rect(taggedLeft, taggedTop, ledPath.Width, ledPath.Height);
                    containsPoint = selectedArea.IntersectsWith(rct) || rct.Contains(selectedArea);
                }
                if (containsPoint)
                {
                    // for control click
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        // Under Ctrl, each LED flips its selection once and is then flagged as
                        // part of this selection. Moving again while it is still inside does not
                        // flip it back; for example, an already selected LED is deselected once
                        // and stays deselected.
                        if (!Convert.ToBoolean(ledPath.GetValue(LED.IsPartofSelection)))
                        {
                            if (Convert.ToBoolean(ledPath.GetValue(LED.IsSelectedProperty)))
                            {
                                ledPath.SetValue(LED.IsSelectedProperty, false);
                                if (Convert.ToBoolean(ledPath.GetValue(LED.IsMapped)))
                                {
                                    Panel.SetZIndex(ledPath, 1);
                                }
                                else
                                {
                                    Panel.SetZIndex(ledPath, 0);
                                }
                            }
                            else
                            {
                                ledPath.SetValue(LED.IsSelectedProperty, true);
                                Panel.SetZIndex(ledPath, 2);
                            }
                            ledPath.SetValue(LED.IsPartofSelection, true);
                        }
                    }
                    else
                    {
                        // Without Ctrl, every LED inside the area becomes selected and raised to
                        // z-index 2.
                        ledPath.SetValue(LED.IsSelectedProperty, true);
                        Panel.SetZIndex(ledPath, 2);
                    }
                }
                else
                {
                    //For only control
                    if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        // Without Ctrl, LEDs outside the area are deselected and drop to z-index 1
                        // if mapped or 0 if not.
                        ledPath.SetValue(LED.IsSelectedProperty, false);
                        if (Convert.ToBoolean(ledPath.GetValue(LED.IsMapped)))
                        {
                            Panel.SetZIndex(ledPath, 1);
                        }
                        else
                        {
                            Panel.SetZIndex(ledPath, 0);
                        }
                    }
                    else if (Convert.ToBoolean(ledPath.GetValue(LED.IsPartofSelection)))
                    {
                        // Under Ctrl, an LED flagged during this selection is deselected once it
                        // falls outside the area, and its flag is cleared so re-entering toggles
                        // it again.
                        ledPath.SetValue(LED.IsSelectedProperty, false);
                        if (Convert.ToBoolean(ledPath.GetValue(LED.IsMapped)))
                        {
                            Panel.SetZIndex(ledPath, 1);
                        }
                        else
                        {
                            Panel.SetZIndex(ledPath, 0);
                        }
                        ledPath.SetValue(LED.IsPartofSelection, false);
                    }
                }
            }
        }

        /// <summary>
        /// This function is used to toggle Hover Style
        /// </summary>
        public void toggleHoverStyle(bool addStyle)
        {
            // The first Rectangle child is the background added by IntializeDevice. Only selected
            // or mapped LED paths have their mask flag changed.
            Rectangle StripeAreaPath = Product_NanoleafAurora.Children.OfType<Rectangle>().FirstOrDefault();
            var LEDs = Product_NanoleafAurora.FindVisualChildren<Path>().Where(z => Convert.ToInt16(z.GetValue(LED.TagNumber)) != -1 && Convert.ToBoolean(z.GetValue(LED.IsLEDProperty)) && (Convert.ToBoolean(z.GetValue(LED.IsSelectedProperty)) || Convert.ToBoolean(z.GetValue(LED.IsMapped))));
            if (addStyle)
            {
                // FindResource throws when the key is missing. The pattern match only assigns the
                // style when the resource is a Style.
                if (FindResource("RectangleMosuseOver") is Style NormalBase)
                    StripeAreaPath.Style = NormalBase;
                LEDs.ToList().ForEach(c =>
                    {
                        c.SetValue(LED.DefaultLEDMask, true);
                    }
                );
            }
            else
            {
                StripeAreaPath.Style = null;
                LEDs.ToList().ForEach(c =>
                {
                    c.SetValue(LED.DefaultLEDMask, false);
                });
            }
        }

        /// <summary>
        /// This function will update selected zone with the selected effect
        /// </summary>
        public void UpdateEffectOnLightZone(SolidColorBrush effectColor, Object appliedEffect)
        {
            // getDeepCopyProperties is called once, and that single result is stored on every
            // selected LED path. Selected paths are marked mapped, and they are repainted only
            // while preview is off.
            var effectToBeApplied = appliedEffect.getDeepCopyProperties();
            foreach (var p in allDeviceLED_LEDProperty)
            {
                {
                    if (Convert.ToBoolean(p.GetValue(LED.IsSelectedProperty)))
                    {
                        if (!ChromaSettings.IsPreviewEnabled)
                        {
                            p.Fill = effectColor;
                        }
                        p.SetValue(LED.CurrentEffect, effectToBeApplied);
                        p.SetValue(LED.IsMapped, true);
                    }
                }
            }
        }

        /// <summary>
        /// This function is used to get Preset
        /// </summary>
        public PresetGroup getQuickSelection(DeviceInfo objDeviceInfo, List<int> ConnectedStrips)
        {
            // Other products get null. This device gets one group holding a single unselected
            // preset that contains every LED from rowCol.
            if (objDeviceInfo.Product_ID != deviceInfo.Product_ID)
            {
                return null;
            }
            DeviceInfo d = new DeviceInfo();
            d.Product_ID = deviceInfo.Product_ID;
            d.Type = deviceInfo.Type;
            d.RegionId = regionId;
            // The display name is looked up under the same key in the dictionary for the current
            // culture. First throws if the key is absent.
            if(ApplicationSetting.GetApplicationSettingInstance().CurrentCulture == "en-US")
            {
                d.Name = ApplicationSetting.GetApplicationSettingInstance().EnglishDictionary.Where(x=>x.Key == "NANOLEAF").First().Value;
            }
            else
            {
                d.Name = ApplicationSetting.GetApplicationSettingInstance().OthersDictionary.Where(x => x.Key == "NANOLEAF").First().Value;
            }

            PresetGroup objGroup = new PresetGroup()
            {
                PresetDevice = d
            };

            Presets presets = new Presets();
            presets.Name = MouseRegionsTypes.All.GetLocalizedValue().ToUpper();
            presets.IsSelected = false;
            presets.LEDs = GetAllLEDs(this.deviceInfo);
            objGroup.PresetsList.Add(presets);
            return objGroup;
        }

        public void Rotate()
        {

        }

        /// <summary>
        /// This function is used to get the position of device on Canvas
        /// </summary>
        public DevPos GetPositioning()
        {
            // Converts the canvas offset into 40-unit grid cells. Convert.ToInt16 rounds, then the
            // integer division truncates, so a left offset of 130 gives X 3 and SetPositioning
            // would place the control back at 120.
            return new DevPos { X = Convert.ToInt16(Canvas.GetLeft(this)) / 40, Y = Convert.ToInt16(Canvas.GetTop(this)) / 40, Z = 0, Angle = 0 };
        }

        /// <summary>
        /// This function is used to assign the position of device on Canvas
        /// </summary>
        public void SetPositioning(DevPos objPosition)
        {
            // Multiplies grid cells by the same 40 units that GetPositioning divides by.
            SetValue(Canvas.LeftProperty, objPosition.X * 40.0);
            SetValue(Canvas.TopProperty, objPosition.Y * 40.0);
        }

        /// <summary>
        /// This function is used to get properties associated with device in List of Object
        /// </summary>
        public List<Object> GetProperties()
        {
            // The region ID is the only device-specific property reported.
            return new List<Object>()
            {
                regionId
            };
        }

        /// <summary>
        /// This function is used to determine whether pen tool is working over LED or not
        /// </summary>
        public void SelectLEDForPenTool(double left, double top, Point selectedPoint)
        {
            // Selects every LED whose unrotated bounding box, shifted by the device offset,
            // contains the point, and deselects all others. Overlapping boxes can select more than
            // one LED for a single point.
            foreach (var ledPath in allDeviceLED_LEDProperty)
            {
                var taggedLeft = left + Canvas.GetLeft(ledPath);
                var taggedTop = top + Canvas.GetTop(ledPath);
                Rect rct = new Rect(taggedLeft, taggedTop, ledPath.Width, ledPath.Height);

                if (rct.Contains(selectedPoint))
                {
                    ledPath.SetValue(LED.IsControlPressed, false);
                    ledPath.SetValue(LED.IsSelectedProperty, true);
                    Panel.SetZIndex(ledPath, 2);
                }
                else
                {
                    ledPath.SetValue(LED.IsSelectedProperty, false);
                    if (Convert.ToBoolean(ledPath.GetValue(LED.IsMapped)))
                    {
                        Panel.SetZIndex(ledPath, 1);
                    }
                    else
                    {
                        Panel.SetZIndex(ledPath, 0);
                    }
                }
            }
        }

        /// <summary>
        /// This function draws effect over LED on Paint Tool.
        /// </summary>
        public void SelectLEDForPaintTool(double left, double top, Point selectedPoint)
        {
            // For each LED whose box contains the point, the current selection is cleared and the
            // LEDs sharing its effect are selected. With several hits the last one's highlight
            // wins, unless Ctrl is held, because RemoveSelection then leaves earlier selections in
            // place. With no hit every LED is selected.
            bool isKeyboardClicked = false;
            foreach (var ledPath in allDeviceLED_LEDProperty)
            {
                var taggedLeft = left + Canvas.GetLeft(ledPath);
                var taggedTop = top + Canvas.GetTop(ledPath);
                Rect rct = new Rect(taggedLeft, taggedTop, ledPath.Width, ledPath.Height);

                if (rct.Contains(selectedPoint))
                {
                    RemoveSelection();
                    HighlightSameEffectLEDForPaintTool(ledPath);
                    isKeyboardClicked = true;
                }
            }
            if (!isKeyboardClicked)
            {
                SelectAllLEDs();
            }
        }

        /// <summary>
        /// This function is used to Select All LEDS
        /// </summary>
        private void SelectAllLEDs()
        {
            // Selects all tagged LED paths and raises them to z-index 2.
            foreach (var deviceLed in allDeviceLED_LEDProperty)
            {
                deviceLed.SetValue(LED.IsSelectedProperty, true);
                Panel.SetZIndex(deviceLed, 2);
            }
        }

        /// <summary>
        /// This function will highlight paint similar LED over paint tool.
        /// </summary>
        public void HighlightSameEffectLEDForPaintTool(Path selectedLED)
        {
            allDeviceLED_LEDProperty.ToList().ForEach(c =>
            {
                // When the reference LED carries an effect, LEDs with an equal effect are
                // selected. When it has none, every LED without an effect is selected instead.
                // Non-matching LEDs are never deselected; mapped ones drop to z-index 1.
                if (selectedLED.GetValue(LED.CurrentEffect).GetType() != typeof(string) && selectedLED.GetValue(LED.CurrentEffect).ToString() != string.Empty)
                {
                    if (c.GetValue(LED.CurrentEffect).GetType() != typeof(string) && c.GetValue(LED.CurrentEffect).ToString() != string.Empty)
                    {
                        if ((c.GetValue(LED.CurrentEffect) as EffectPropertiesBase).Compare(selectedLED.GetValue(LED.CurrentEffect), false))
                        {
                            c.SetValue(LED.IsSelectedProperty, true);
                            Panel.SetZIndex(c, 2);
                        }
                        else
                        {
                            if (Convert.ToBoolean(c.GetValue(LED.IsMapped)))
                            {
                                Panel.SetZIndex(c, 1);
                            }
                        }
                    }
                }
                else
                {
                    if (c.GetValue(LED.CurrentEffect).GetType() == typeof(string) && c.GetValue(LED.CurrentEffect).ToString() == string.Empty)
                    {
                        c.SetValue(LED.IsSelectedProperty, true);
                        Panel.SetZIndex(c, 2);
                    }
                    else
                    {
                        if (Convert.ToBoolean(c.GetValue(LED.IsMapped)))
                        {
                            Panel.SetZIndex(c, 1);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// This function is used to select LED's while performing Undo/Redo
        /// </summary>
        public void UndoRedoSelection(DeviceInfo objDevice, Boolean applySelection)
        {
            // Does nothing unless applySelection is true. Each listed LED's selection is flipped
            // rather than set, so an LED listed twice ends up unchanged.
            if (applySelection)
            {
                foreach (var objLED in objDevice.LEDs)
                {
                    var checkSelected = allDeviceLED_LEDProperty.Where(p => Convert.ToInt16(p.GetValue(LED.Row)) == objLED.Row && Convert.ToInt16(p.GetValue(LED.Column)) == objLED.Column).FirstOrDefault();
                    if (checkSelected != null)
                    {
                        checkSelected.SetValue(LED.IsSelectedProperty, !Convert.ToBoolean(checkSelected.GetValue(LED.IsSelectedProperty)));
                    }
                }
            }
        }

        /// <summary>
        /// This function is used to get all selected LED's from the canvas
        /// </summary>
        public DeviceInfo GetSelectedLEDs()
        {
            DeviceInfo deviceLeds = null;
            // Returns null when nothing is selected; otherwise it returns a new DeviceInfo
            // converted from this device, listing each selected LED with its stored effect.
            if (allDeviceLED_LEDProperty.Where(p => Convert.ToBoolean(p.GetValue(LED.IsSelectedProperty))).Count() > 0)
            {
                deviceLeds = this.deviceInfo.ConvertToDeviceInfo();
                foreach (var ledPath in allDeviceLED_LEDProperty.Where(c => Convert.ToBoolean(c.GetValue(LED.IsSelectedProperty))))
                {
                    deviceLeds.LEDs.Add(new DeviceLED((Int32)ledPath.GetValue(LED.Row), (Int32)ledPath.GetValue(LED.Column), ledPath.GetValue(LED.CurrentEffect)));
                }
            }
            return deviceLeds;
        }

        /// <summary>
        /// This function is used to update Effects while Undo/Redo is performed
        /// </summary>
        public void UpdateEffectOnLightZone_UndoRedo(DeviceInfo objDevice, SolidColorBrush effectColor, Object appliedEffect)
        {
            // Reapplies an effect to the listed LEDs, matching them by row and column and ignoring
            // LEDs with no matching path.
            foreach (var objLED in objDevice.LEDs)
            {
                var objPath = allDeviceLED_LEDProperty.Where(p => Convert.ToInt16(p.GetValue(LED.Row)) == objLED.Row && Convert.ToInt16(p.GetValue(LED.Column)) == objLED.Column).FirstOrDefault();
                if (objPath != null)
                {
                    // The fill goes to the non-LED child path carrying the same tag number. If no
                    // such path exists, the LED is left completely unchanged, including its
                    // selection and effect.
                    var KeyboardLEDProperty = Product_NanoleafAurora.Children.OfType<System.Windows.Shapes.Path>().Where(c => c.GetValue(LED.TagNumber).Equals(objPath.GetValue(LED.TagNumber)) && !Convert.ToBoolean(c.GetValue(LED.IsLEDProperty))).FirstOrDefault();
                    if (KeyboardLEDProperty != null)
                    {
                        if (!ChromaSettings.IsPreviewEnabled)
                        {
                            KeyboardLEDProperty.Fill = effectColor;
                        }
                        objPath.SetValue(LED.IsSelectedProperty, true);
                        objPath.SetValue(LED.IsMapped, true);
                        // Each LED gets its own getDeepCopyProperties result, is marked selected
                        // and mapped, and is raised to z-index 2.
                        objPath.SetValue(LED.CurrentEffect, appliedEffect.getDeepCopyProperties());
                        Panel.SetZIndex(objPath, 2);
                    }
                }
            }
        }


        /// <summary>
        /// Restores the mapped and selected flags recorded in each listed LED, matched by row and
        /// column. Z-index and fill are not changed here.
        /// </summary>
        public void updateStateOfLEDs_UndoRedo(DeviceInfo objDevice)
        {
            foreach (var objLED in objDevice.LEDs)
            {
                var checkSelected = allDeviceLED_LEDProperty.Where(p => Convert.ToInt16(p.GetValue(LED.Row)) == objLED.Row && Convert.ToInt16(p.GetValue(LED.Column)) == objLED.Column).FirstOrDefault();
                if (checkSelected != null)
                {
                    checkSelected.SetValue(LED.IsMapped, objLED.IsMapped);
                    checkSelected.SetValue(LED.IsSelectedProperty, objLED.IsSelected);
                }
            }
        }
        #endregion
    }
}
