/*
 * Favourites are checked both through the UI, where FavouritesManager's stored list is saved,
 * reloaded by Restart and then read back, and through direct calls to MoveItem. Rows, a minimal
 * RecyclerViewAdapterBase subclass, records the holder bound at each position. The adapter tests
 * use it to see that item changes rebind the attached rows, and the swipe tests pass its holders
 * to SwipeCallback to see which events a swipe, a drag and a drop raise.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using BusArrivals.Adapters;
using BusArrivals.Core.Model;
using Xunit;

namespace BusArrivals.Tests
{
    public class FavouritesTests
    {
        /// <summary>
        /// FriendlyName starts equal to the station name, so a later rename can be told apart from
        /// StationName.
        /// </summary>
        static FavouritesItem Stop(string id, string name, string letter, string line, string towards, string type) =>
            new FavouritesItem { NaptanId = id, StationName = name, FriendlyName = name, PlatformName = letter, LineNames = new[] { line }, Towards = towards, StopType = type };

        static List<FavouritesItem> Saved() => new List<FavouritesItem>
        {
            Stop("490000128K", "Lambeth Palace", "K", "77", "Vauxhall", "NaptanPublicBusCoachTram"),
            Stop("940GZZLULBN", "Lambeth North Underground Station", "", "Bakerloo", "", "NaptanMetroStation"),
            Stop("910GWATRLMN", "London Waterloo Rail Station", "", "South Western Railway", "", "NaptanRailStation"),
        };

        /// <summary>
        /// Takes the first word of each stored FriendlyName, in stored order. For example, "Lambeth
        /// Palace" gives "Lambeth".
        /// </summary>
        static string Names() => string.Join(",", FavouritesManager.GetItems().Select(i => i.FriendlyName.Split(' ')[0]));

        [Fact]
        public void FavouritesListOpenReorderRemoveRenameDeleteAll()
        {
            using (var app = new AppSession())
            {
                FavouritesManager.SaveItems(Saved());
                // The restart makes the list load from storage instead of from memory.
                app.Restart();
                var screen = app.Screen();
                Assert.Contains("avatar_image ImageView bg=ic_badge_bus_24dp\n      avatar_text TextView \"K\"\n      firstline TextView \"Lambeth Palace\"\n      secondline TextView \"77\"", screen);
                Assert.Contains("thirdline TextView \"Towards: Vauxhall\"", screen);
                // Only the bus stop has a Towards value, and only that row shows a third line.
                Assert.Single(screen.Split('\n'), l => l.Contains("thirdline"));
                Assert.Contains("bg=ic_badge_tube_24dp", screen);
                Assert.Contains("bg=NationalRailBackgroundShape", screen);
                // Tapping the rail row's avatar icon opens the help dialog.
                Assert.Contains("title: Manage your favourite stops", app.Do("tap recyclerView 2 avatar_icon"));
                app.Do("button GOT IT");

                Assert.Contains("title: Lambeth Palace", app.Do("tap recyclerView 0"));
                Assert.Contains("title: Favourites", app.Do("back"));

                // Moving row 0 to position 2 is stored. After the restart, the order is Lambeth
                // North, Waterloo, Lambeth Palace, and the bus badge is at row [2].
                app.Do("move recyclerView 0 2");
                app.Restart();
                Assert.Equal("Lambeth,London,Lambeth", Names());
                Assert.Contains("[2]\n    - LinearLayout\n      avatar_image ImageView bg=ic_badge_bus_24dp", app.Screen());

                app.Do("swipe recyclerView 1 right");
                // Cancel keeps the row. A second right swipe asks again, and OK then removes row
                // 1, the rail station.
                Assert.Contains("title: Remove Favourite", app.Do("button Cancel") + app.Do("swipe recyclerView 1 right"));
                app.Do("button OK");
                Assert.Equal("Lambeth,Lambeth", Names());

                app.Do("swipe recyclerView 1 left");
                app.Do("type Lambeth Palace  a ");
                // A name that is too short is rejected with a toast, and the stored FriendlyName
                // does not change.
                Assert.Contains("toast: The name should be at least 2 characters", app.Do("button OK"));
                Assert.Equal("Lambeth Palace", FavouritesManager.GetItems()[1].FriendlyName);
                app.Do("swipe recyclerView 1 left");
                app.Do("type Lambeth Palace " + new string('x', 70));
                var renamed = app.Do("button OK");
                // A 70-character name is cut to 60 characters and saved without a toast.
                Assert.Contains("firstline TextView \"" + new string('x', 60) + "\"", renamed);
                Assert.DoesNotContain("toast:", renamed);
                Assert.Equal(new string('x', 60), FavouritesManager.GetItems()[1].FriendlyName);

                app.Do("menu action_delete");
                // Cancel keeps both rows. Confirming empties the store and shows the empty layout,
                // and deleting again only shows a message.
                Assert.Contains("recyclerView RecyclerView 2 rows", app.Do("button Cancel"));
                Assert.Contains("Do you really want to delete all favourites list?", app.Do("menu action_delete"));
                Assert.Contains("layoutempty LinearLayout", app.Do("button OK"));
                Assert.Empty(FavouritesManager.GetItems());
                Assert.Contains("message: There are no stops to delete.", app.Do("menu action_delete"));
                app.Do("button Ok");

                Assert.Contains("title: Nearby Places", app.Do("tap buttonnearby"));
                app.Do("back");
                Assert.Contains("title: Search Places", app.Do("tap buttonsearch"));

                var file = Path.Combine(app.DataDir, "files", "favourites");
                // Writes a truncated JSON array as the favourites file. After the restart and a
                // removal, that exact text is found in "favourites.bak".
                File.WriteAllText(file, "[{\"NaptanId\":\"490000128K\"");
                app.Restart();
                FavouritesManager.RemoveFavorite("490000128K");
                Assert.Equal("[{\"NaptanId\":\"490000128K\"", File.ReadAllText(file + ".bak"));
            }
        }

        [Theory]
        [InlineData(0, 3, "B,C,D,A")]
        [InlineData(3, 1, "A,D,B,C")]
        [InlineData(2, 2, "A,B,C,D")]
        public void MoveItemShiftsTheStopsBetween(int from, int to, string order)
        {
            using (new AppSession())
            {
                // Stops A to D use their letter as both NaptanId and name.
                FavouritesManager.SaveItems("ABCD".Select(c => Stop(c.ToString(), c.ToString(), "", "1", "", "")).ToList());
                // The item is taken out at `from` and inserted at `to`, and the items between
                // shift by one. For example, 0 to 3 turns ABCD into BCDA, 3 to 1 gives ADBC, and
                // an equal index leaves the order unchanged.
                FavouritesManager.MoveItem(from, to);
                Assert.Equal(order, string.Join(",", FavouritesManager.GetItems().Select(i => i.NaptanId)));
            }
        }

        /// <summary>Rows of plain text, kept by position as the list binds them.</summary>
        class Rows : RecyclerViewAdapterBase<string>
        {
            /// <summary>
            /// Holds the last holder bound at each position, so tests can pass real holders to
            /// SwipeCallback.
            /// </summary>
            public readonly Dictionary<int, RecyclerView.ViewHolder> Bound = new Dictionary<int, RecyclerView.ViewHolder>();

            class Holder : RecyclerView.ViewHolder
            {
                public Holder(View v) : base(v) { }
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) => new Holder(new TextView(parent.Context));

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                ((TextView)holder.ItemView).Text = Items[position];
                Bound[position] = holder;
            }

            /// <summary>
            /// Reads the text of the attached child views in layout order.
            /// </summary>
            public string Shown(RecyclerView list) => string.Join(",", Enumerable.Range(0, list.ChildCount).Select(i => ((TextView)list.GetChildAt(i)).Text));
        }

        static (Rows, RecyclerView) List(params string[] items)
        {
            var rows = new Rows();
            var list = new RecyclerView(new Android.App.Application());
            // The adapter is attached before SetItems, so setting the items creates and binds the
            // rows.
            list.SetAdapter(rows);
            rows.SetItems(items.ToList());
            return (rows, list);
        }

        [Fact]
        public void AdapterChangesRebindTheRows()
        {
            var (rows, list) = List("a", "b", "c");
            Assert.Equal("a,b,c", rows.Shown(list));
            rows.UpdateItem("B", 1);
            Assert.Equal("a,B,c", rows.Shown(list));
            rows.RemoveItem(0);
            Assert.Equal("B,c", rows.Shown(list));
            rows.ClearItems();
            // ClearItems detaches every row, and SetItems(null) leaves a count of 0.
            Assert.Equal(0, list.ChildCount);
            rows.SetItems(null);
            Assert.Equal(0, rows.ItemCount);
        }

        [Theory]
        [InlineData(ItemTouchHelper.Right, "remove 1")]
        [InlineData(ItemTouchHelper.Left, "rename 1")]
        public void SwipeRightRemovesLeftRenames(int direction, string asked)
        {
            var (rows, list) = List("a", "b", "c");
            var swipe = new SwipeCallback<string>(rows);
            var events = new List<string>();
            swipe.ItemRemoving += (o, p) => events.Add("remove " + p);
            swipe.ItemRenaming += (o, p) => events.Add("rename " + p);
            swipe.ItemMoved += (o, e) => events.Add("moved");
            // Rows can be dragged up and down and swiped left and right.
            Assert.Equal(ItemTouchHelper.Callback.MakeMovementFlags(ItemTouchHelper.Up | ItemTouchHelper.Down, ItemTouchHelper.Left | ItemTouchHelper.Right), swipe.GetMovementFlags(list, rows.Bound[1]));
            // A swipe raises one event with the row position and no move event. The rows stay as
            // they were, so removing or renaming is left to the event's handler.
            swipe.OnSwiped(rows.Bound[1], direction);
            swipe.ClearView(list, rows.Bound[1]);
            Assert.Equal(new[] { asked }, events);
            Assert.Equal("a,b,c", rows.Shown(list));
        }

        [Fact]
        public void DragMovesRowsAndReportsTheWholeMoveOnDrop()
        {
            var (rows, list) = List("a", "b", "c");
            var swipe = new SwipeCallback<string>(rows);
            var moves = new List<string>();
            swipe.ItemMoved += (o, e) => moves.Add(e.OldPosition + ">" + e.NewPosition);
            // Each OnMove step reorders the rows at once: a passes b, then c.
            Assert.True(swipe.OnMove(list, rows.Bound[0], rows.Bound[1]));
            Assert.True(swipe.OnMove(list, rows.Bound[1], rows.Bound[2]));
            Assert.Empty(moves);
            Assert.Equal("b,c,a", rows.Shown(list));
            // Only the first ClearView after the drag reports a move, and it covers the whole drag
            // from 0 to 2. The second call reports nothing.
            swipe.ClearView(list, rows.Bound[2]);
            swipe.ClearView(list, rows.Bound[2]);
            Assert.Equal(new[] { "0>2" }, moves);
        }
    }
}
