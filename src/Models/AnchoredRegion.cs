/*
 * Keeps a fixed-size rectangle at an anchor point while pushing it off a forbidden rectangle
 * (RockArea), so that a gap of AreaMargin remains on one side. Setting AnchorPoint or AnchoredArea
 * through the generated properties triggers the change hooks, which may pick a side and then call
 * AvoidRunningAground to rewrite AnchoredArea. With AnchorStyle Auto, the side actually used is
 * held in ActualAnchorStyle and recomputed on every anchor move; otherwise it equals AnchorStyle.
 * RockArea and AreaMargin are plain properties, so changing them moves nothing until
 * AvoidRunningAground is called or an observable property changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Linq;
using System.Windows;

namespace CapCap.Models {
    public partial class AnchoredRegion : ObservableObject {

        [ObservableProperty]
        private Point anchorPoint;

        [ObservableProperty]
        private Rect anchoredArea;

        public Rect RockArea { get; set; }

        public double AreaMargin { get; set; }

        private AnchorStyles _anchorStyle;
        private AnchorStyles _actualAnchorStyle;
        /// <summary>
        /// Assigning the requested style also resets the effective style to it, so a side chosen
        /// earlier in Auto mode is dropped.
        /// </summary>
        public AnchorStyles AnchorStyle {
            get => _anchorStyle;
            set {
                _anchorStyle = value;
                ActualAnchorStyle = value;
            }
        }

        public AnchorStyles ActualAnchorStyle {
            get => _actualAnchorStyle;
            private set => SetProperty(ref _actualAnchorStyle,value);
        }

        /// <summary>
        /// 矩形と座標を含む矩形の間の距離が <see cref="AreaMargin"/> になるように <see cref="AnchoredArea"/> を移動する。
        /// </summary>
        public void AvoidRunningAground() {
            if (AnchorStyle == AnchorStyles.None) return;

            var avoider = new Rect(AnchorPoint, AnchoredArea.Size);
            // Without overlap, the area sits at the anchor itself; otherwise it moves just past
            // the chosen edge of RockArea and keeps the anchor's other coordinate. Auto applies
            // while no anchor move has yet picked a concrete side, and places the area above
            // RockArea, aligned to its left edge.
            var nextPos = !avoider.IntersectsWith(RockArea) ? AnchorPoint : ActualAnchorStyle switch {
                AnchorStyles.Top => new Point(AnchorPoint.X, RockArea.Top - AnchoredArea.Height - AreaMargin),
                AnchorStyles.Bottom => new Point(AnchorPoint.X, RockArea.Bottom + AreaMargin),
                AnchorStyles.Left => new Point(RockArea.Left - AnchoredArea.Width - AreaMargin, AnchorPoint.Y),
                AnchorStyles.Right => new Point(RockArea.Right + AreaMargin, AnchorPoint.Y),
                AnchorStyles.Auto => new Point(RockArea.Left, RockArea.Top - AnchoredArea.Height - AreaMargin),
                _ => AnchorPoint
            };
            // This assignment fires OnAnchoredAreaChanged, which calls this method again; the
            // second pass computes the same rectangle, so the setter sees no change and the chain
            // stops.
            AnchoredArea = new Rect(nextPos, AnchoredArea.Size);
        }

        partial void OnAnchorPointChanged(Point value) {
            var anchoredAreaWithNewAnchorPoint = new Rect(value, AnchoredArea.Size);

            // 自動で決定を希望している場合
            if (AnchorStyle == AnchorStyles.Auto) {
                if (anchoredAreaWithNewAnchorPoint.IntersectsWith(RockArea)) {
                    // 浮かぶ上位置の計算
                    var distances = new List<(double, AnchorStyles)> {
                        (anchoredAreaWithNewAnchorPoint.Top - (RockArea.Top - anchoredAreaWithNewAnchorPoint.Height), AnchorStyles.Top), // 上方移動距離
                        (RockArea.Bottom - anchoredAreaWithNewAnchorPoint.Top, AnchorStyles.Bottom), // 下方移動距離
                        (anchoredAreaWithNewAnchorPoint.Left - (RockArea.Left - anchoredAreaWithNewAnchorPoint.Width), AnchorStyles.Left), // 左方移動距離
                        (RockArea.Right - anchoredAreaWithNewAnchorPoint.Left, AnchorStyles.Right) // 右方移動距離
                    }.Where(x => x.Item1 >= 0);

                    // Each entry is how far the area must travel to clear RockArea on that side.
                    // Example: RockArea top 100, bottom 200, left 0, right 400, and a 50x30 area
                    // at (300,150) give up 80, down 50, left 350 and right 100, so Bottom wins.
                    var movementDistance = distances.MinBy(x => x.Item1);

                    ActualAnchorStyle = movementDistance.Item2;
                } else {
                    // Without overlap, the side comes from where the area already lies, tested in
                    // the order above, below, left; anything else counts as right.
                    if (anchoredAreaWithNewAnchorPoint.Top < RockArea.Top) {
                        ActualAnchorStyle = AnchorStyles.Top;
                    } else if (anchoredAreaWithNewAnchorPoint.Top > RockArea.Bottom) {
                        ActualAnchorStyle = AnchorStyles.Bottom;
                    } else if (anchoredAreaWithNewAnchorPoint.Left < RockArea.Left) {
                        ActualAnchorStyle = AnchorStyles.Left;
                    } else {
                        ActualAnchorStyle = AnchorStyles.Right;
                    }
                }
            }

            // Runs for every style, not only Auto; for None the call returns at once.
            if (anchoredAreaWithNewAnchorPoint.IntersectsWith(RockArea))
                AvoidRunningAground();
        }

        /// <summary>
        /// Reassigning or resizing the area re-applies the avoidance, so a new size is placed again
        /// against RockArea.
        /// </summary>
        partial void OnAnchoredAreaChanged(Rect value) {
            if (AnchorStyle != AnchorStyles.None)
                AvoidRunningAground();
        }
    }
}
