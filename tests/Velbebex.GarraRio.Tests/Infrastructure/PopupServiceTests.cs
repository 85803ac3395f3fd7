/*
 * Checks how `PopupServiceBase` places a popup against its parent, and how
 * `PopupWindowManagerBase` moves through its states. The service tries each position in the
 * settings and takes the first where a 60 by 50 popup fits inside a 400 by 340 working area. The
 * manager resolves the service from `VelbebexIoC`, asks it for a window on a parent click, and
 * hooks or unhooks the focus-loss handling as it pops in, pops out or closes.
 */
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.Services.PopupService;
using Xunit;

namespace Velbebex.GarraRio.Tests.Infrastructure
{
    /// <summary>
    /// Where the popup service places a popup against its parent, and how a popup's manager opens and
    /// closes it from its parent's clicks (the WPF-free part that WindowPopupService and
    /// PopupWindowController stand on).
    /// </summary>
    public class PopupServiceTests
    {
        /// <summary>
        /// `Bounds` may be null; such a parent cannot give a position. The working area is fixed at
        /// 400 by 340 whatever the bounds are.
        /// </summary>
        private sealed class Parent : IPopupParent
        {
            public Parent(Rectangle? bounds) => Bounds = bounds;

            public Rectangle? Bounds { get; }

            public Rectangle? WorkingArea => new Rectangle(0, 0, 400, 340);
        }

        private sealed class PopupSize : IPopupSize
        {
            public int Width => 60;

            public int Height => 50;
        }

        private sealed class Settings : PopupSettingsBase
        {
        }

        private sealed class Window : IPopupWindow
        {
            public object Body { get; set; }

            public bool IsLocked => false;

            public bool IsClosed => false;

            public void MoveBy(int horizontal, int vertical)
            {
            }
        }

        /// <summary>Shows a window wherever a position resolves, as WindowPopupService does.</summary>
        private sealed class Service : PopupServiceBase
        {
            /// <summary>
            /// Counts windows currently shown: one is added per window opened and one taken away
            /// per `PopDown`, so zero means every popup was closed.
            /// </summary>
            public int Shown { get; private set; }

            /// <summary>
            /// Exposes the protected position calculation with the fixed 60 by 50 popup size.
            /// </summary>
            public Point Place(IPopupSettings settings) => ComputeNewPopupPosition(settings, new PopupSize());

            public override void ShowPopup(ViewModelBase viewModel, IPopupSettings settings, PopupRelation relation = default)
            {
            }

            public override IPopupWindow ShowPopupWindow(object body, IPopupSettings settings)
            {
                try
                {
                    // The position is computed only to find out whether it resolves. When it does
                    // not, no window is made and null is returned, and the manager then stays
                    // closed.
                    Place(settings);
                }
                catch (PositionNotResolvable)
                {
                    return null;
                }

                Shown++;
                return new Window { Body = body };
            }

            /// <summary>
            /// Only the count changes here; the window object itself is left alone.
            /// </summary>
            public override void PopDown(IPopupWindow window) => Shown--;
        }

        private sealed class Manager : PopupWindowManagerBase
        {
            /// <summary>
            /// The body factory returns "body", and the test finds that value on the opened window.
            /// </summary>
            public Manager(PopupSettingsBase settings) : base(settings, () => "body")
            {
            }

            /// <summary>
            /// True while the focus-loss events are hooked up, so the test can see when losing
            /// focus would dismiss the popup.
            /// </summary>
            public bool LosingFocusDismisses { get; private set; }

            public void ParentClick() => HandleParentClick();

            public void PopOut() => HandlePopOutClick();

            public void LoseFocus() => HandleDismissClick();

            /// <summary>
            /// Hooking sets the flag and an unhook call leaves it as it was; disposing the events
            /// is what clears it.
            /// </summary>
            protected override void HookUpEvents(IPopupWindow window, bool hook) => LosingFocusDismisses |= hook;

            protected override void DisposeEvents(IPopupWindow window, bool dispose) => LosingFocusDismisses &= !dispose;

            protected override object PopInButtonFactory() => "pop-in button";
        }

        private static PopupPosition Position(IPopupParent parent, PopupRelation parentRelation, PopupRelation childRelation, int offset = 0)
        {
            // Each call builds one candidate position; the settings try them in the order given.
            return new PopupPosition(parent, 0) { ParentRelation = parentRelation, ChildRelation = childRelation, Offset = offset };
        }

        [Fact]
        public void APopupGoesAtTheFirstPositionWhereItFitsOnItsParentsScreen()
        {
            var service = new Service();
            var button = new Parent(new Rectangle(100, 300, 40, 20));

            // Below the button it would leave the screen (bottom 340), so it goes above.
            var below = new Settings { Positions = { Position(button, PopupRelation.MiddleBottom, PopupRelation.MiddleTop), Position(button, PopupRelation.Top, PopupRelation.Bottom) } };
            var placed = service.Place(below);
            // The first candidate would put the popup's top at 320, the button's bottom, and 320 +
            // 50 passes 340. The second puts its bottom on the button's top: y = 300 - 50 = 250,
            // and x centres it: 100 + 40/2 - 60/2 = 90.
            Assert.Equal((90, 250), (placed.X, placed.Y));

            // A parent without a relation of its own: the popup goes on the side its relation names.
            var beneath = new Settings { Positions = { Position(new Parent(new Rectangle(100, 100, 40, 20)), PopupRelation.None, PopupRelation.Bottom) } };
            placed = service.Place(beneath);
            // With no parent relation the popup sits on the parent's bottom edge, y = 100 + 20 =
            // 120, still centred at x = 90.
            Assert.Equal((90, 120), (placed.X, placed.Y));

            // Left of the button, the offset away from it.
            var left = new Settings { Positions = { Position(button, PopupRelation.Left, PopupRelation.Right, 4) } };
            placed = service.Place(left);
            // x = 100 - 60 - 4 = 36 puts the popup's right edge 4 short of the button. y = 300 +
            // 20/2 - 50/2 = 285 centres it vertically.
            Assert.Equal((36, 285), (placed.X, placed.Y));

            var notShown = new Settings { Positions = { Position(new Parent(null), PopupRelation.Bottom, PopupRelation.Top) } };
            // A parent with null bounds makes the position unresolvable, and `Place` throws
            // instead of returning a point.
            Assert.Throws<PositionNotResolvable>(() => service.Place(notShown));
        }

        [Fact]
        public void AParentClickOpensThePopupAndLosingTheFocusClosesItUnlessPoppedOut()
        {
            // The manager finds its service through the IoC container, so the test registers its
            // own and resolves the same instance to read `Shown`.
            VelbebexIoC.Default.Register<IPopupService, Service>();
            var service = (Service)VelbebexIoC.Default.Resolve<IPopupService>();
            var button = new Parent(new Rectangle(100, 100, 40, 20));
            var manager = new Manager(new Settings { Positions = { Position(button, PopupRelation.Bottom, PopupRelation.Top) } });

            manager.ParentClick();
            Assert.Equal(PopupStates.PoppedIn, manager.State);
            Assert.Equal("body", manager.Window.Body);
            // Opening in place hooks the focus-loss events, so losing focus then closes it and
            // `Shown` drops back to 0.
            Assert.True(manager.LosingFocusDismisses);
            manager.LoseFocus();
            Assert.Equal(PopupStates.Closed, manager.State);
            Assert.Equal(0, service.Shown);

            manager.ParentClick();
            manager.PopOut();
            manager.LoseFocus();
            // Once popped out, the popup ignores focus loss and its focus events are unhooked;
            // only another parent click closes it.
            Assert.Equal(PopupStates.PoppedOut, manager.State);
            Assert.False(manager.LosingFocusDismisses);
            manager.ParentClick();
            Assert.Equal(PopupStates.Closed, manager.State);
            Assert.Equal(0, service.Shown);

            // Where no position resolves, the popup stays closed.
            var hidden = new Manager(new Settings { Positions = { Position(new Parent(null), PopupRelation.Bottom, PopupRelation.Top) } });
            hidden.ParentClick();
            // The service returned no window, so the click leaves the manager closed rather than
            // popped in.
            Assert.Equal(PopupStates.Closed, hidden.State);
        }
    }
}
