// Stand-in for Android.Support.V4.App: Fragment, FragmentActivity, FragmentManager, transactions.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    /// <summary>Stand-in for the support Fragment.</summary>
    public class Fragment : Java.Lang.Object
    {
        FragmentManager _childManager;
        internal long ShownSeq;
        internal ViewGroup Container;
        internal int ContainerId;
        internal bool Created;
        internal bool Resumed;
        internal bool Started;
        internal string FragmentTag;

        public FragmentActivity Activity { get; internal set; }

        public Context Context => Activity;

        public Bundle Arguments { get; set; }

        public bool IsAdded { get; internal set; }

        public bool HasOptionsMenu { get; set; }

        public View View { get; internal set; }

        public Fragment ParentFragment { get; internal set; }

        public FragmentManager FragmentManager { get; internal set; }

        public FragmentManager ChildFragmentManager => _childManager ?? (_childManager = new FragmentManager(this));

        internal FragmentManager ChildManagerIfAny => _childManager;

        public LayoutInflater LayoutInflater => Activity?.LayoutInflater;

        public int Id => ContainerId;

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnDestroyOptionsMenu()
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        /// <summary>Asks the host; the answer comes back to this fragment.</summary>
        public void RequestPermissions(string[] permissions, int requestCode) => Activity?.RequestPermissionsFor(permissions, (p, g) => OnRequestPermissionsResult(requestCode, p, g));

        public void StartActivity(Intent intent) => Activity?.StartActivity(intent);

        /// <summary>
        /// A null Bundle goes to every lifecycle callback here, whereas the support library passes
        /// saved state when it restores a fragment.
        /// </summary>
        internal void CreateView()
        {
            var inflater = Activity.LayoutInflater;
            View = OnCreateView(inflater, Container, null);
            if (View != null)
            {
                Container?.AddView(View);
                OnViewCreated(View, null);
            }
            OnActivityCreated(null);
        }

        internal void Start()
        {
            if (Started)
            {
                return;
            }
            Started = true;
            OnStart();
            _childManager?.DispatchStart();
        }

        internal void Resume()
        {
            if (Resumed)
            {
                return;
            }
            Resumed = true;
            OnResume();
            _childManager?.DispatchResume();
        }

        internal void Pause()
        {
            if (!Resumed)
            {
                return;
            }
            _childManager?.DispatchPause();
            Resumed = false;
            OnPause();
        }

        internal void Stop()
        {
            if (!Started)
            {
                return;
            }
            _childManager?.DispatchStop();
            Started = false;
            OnStop();
        }

        internal void DestroyView()
        {
            Pause();
            Stop();
            _childManager?.DispatchDestroy();
            if (View != null)
            {
                (View.Parent as ViewGroup)?.RemoveView(View);
                OnDestroyView();
            }
            View = null;
        }

        internal void Destroy()
        {
            DestroyView();
            if (Created)
            {
                Created = false;
                OnDestroy();
            }
        }
    }

    /// <summary>Stand-in for the support FragmentActivity: hosts the support fragments.</summary>
    public class FragmentActivity : Activity
    {
        FragmentManager _fragments;

        public FragmentManager SupportFragmentManager => _fragments ?? (_fragments = new FragmentManager(this));

        internal FragmentManager FragmentsIfAny => _fragments;

        /// <summary>
        /// The pop is posted to the UI loop and so finishes later, whereas the support
        /// FragmentActivity pops its back stack immediately on Back.
        /// </summary>
        public override void OnBackPressed()
        {
            if (_fragments != null && _fragments.BackStackEntryCount > 0)
            {
                _fragments.PopBackStack();
                return;
            }
            base.OnBackPressed();
        }

        /// <summary>Every added fragment with a menu, children after their parent.</summary>
        internal override IEnumerable<object> MenuFragments()
        {
            IEnumerable<Fragment> Walk(FragmentManager fm)
            {
                if (fm == null)
                {
                    yield break;
                }
                foreach (var f in fm.Added.ToList())
                {
                    if (f.View == null)
                    {
                        continue;
                    }
                    if (f.HasOptionsMenu)
                    {
                        yield return f;
                    }
                    foreach (var c in Walk(f.ChildManagerIfAny))
                    {
                        yield return c;
                    }
                }
            }
            return Walk(_fragments);
        }

        internal override void CreateFragmentMenu(object fragment, IMenu menu) => ((Fragment)fragment).OnCreateOptionsMenu(menu, MenuInflater);

        internal override void DestroyFragmentMenu(object fragment) => ((Fragment)fragment).OnDestroyOptionsMenu();

        internal override bool FragmentItemSelected(IMenuItem item) => MenuContributors.Cast<Fragment>().ToList().Any(f => f.IsAdded && f.OnOptionsItemSelected(item));

        internal override void DispatchStart() => _fragments?.DispatchStart();

        internal override void DispatchResume() => _fragments?.DispatchResume();

        internal override void DispatchPause() => _fragments?.DispatchPause();

        internal override void DispatchStop() => _fragments?.DispatchStop();

        internal override void DispatchDestroy() => _fragments?.DispatchDestroy();
    }

    /// <summary>Stand-in for the support FragmentManager.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        static long _seq;
        readonly FragmentActivity _activity;
        readonly Fragment _parent;
        internal readonly List<Fragment> Added = new List<Fragment>();
        readonly List<FragmentTransaction> _backStack = new List<FragmentTransaction>();

        internal FragmentManager(FragmentActivity activity)
        {
            _activity = activity;
        }

        internal FragmentManager(Fragment parent)
        {
            _parent = parent;
        }

        internal FragmentActivity Activity => _activity ?? _parent.Activity;

        public int BackStackEntryCount => _backStack.Count;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public IList<Fragment> Fragments => Added.ToList();

        public const int PopBackStackInclusive = 1;

        public void PopBackStack() => global::Android.App.StandIn.Post(() => PopBackStackImmediate());

        /// <summary>With no name and the inclusive flag, pops every entry.</summary>
        public void PopBackStack(string name, int flags) => global::Android.App.StandIn.Post(() =>
        {
            // A non-null name pops every entry here, whereas the support library pops only back to
            // the entry with that name, and pops that entry too when the inclusive flag is set.
            if (name == null && (flags & PopBackStackInclusive) == 0)
            {
                PopBackStackImmediate();
                return;
            }
            while (PopBackStackImmediate())
            {
            }
        });

        public bool PopBackStackImmediate()
        {
            if (_backStack.Count == 0)
            {
                return false;
            }
            var t = _backStack[_backStack.Count - 1];
            _backStack.RemoveAt(_backStack.Count - 1);
            t.Reverse();
            Changed();
            return true;
        }

        internal void PushBackStack(FragmentTransaction t) => _backStack.Add(t);

        ViewGroup FindContainer(int id)
        {
            if (id == 0)
            {
                return null;
            }
            return (_parent?.View?.FindViewById(id) ?? Activity?.FindViewById(id)) as ViewGroup;
        }

        internal void AddFragment(Fragment f, int containerId, string tag, bool reshow)
        {
            f.Activity = Activity;
            f.FragmentManager = this;
            f.ParentFragment = _parent;
            f.ContainerId = containerId;
            f.FragmentTag = tag ?? f.FragmentTag;
            f.Container = FindContainer(containerId);
            f.IsAdded = true;
            f.ShownSeq = ++_seq;
            Added.Add(f);
            if (!f.Created)
            {
                f.Created = true;
                f.OnCreate(null);
            }
            f.CreateView();
            if (_parent == null ? Activity.Resumed : _parent.Started)
            {
                f.Start();
            }
            if (_parent == null ? Activity.Resumed : _parent.Resumed)
            {
                f.Resume();
            }
        }

        /// <summary>Takes a fragment off; kept (view destroyed) when a back-stack entry may bring it back.</summary>
        internal void RemoveFragment(Fragment f, bool keep)
        {
            if (!Added.Remove(f))
            {
                return;
            }
            f.IsAdded = false;
            if (keep)
            {
                f.DestroyView();
            }
            else
            {
                f.Destroy();
            }
        }

        /// <summary>The activity rebuilds its menu when its fragments change.</summary>
        internal void Changed()
        {
            if (Activity != null && Activity.Resumed)
            {
                Activity.BuildMenu();
            }
        }

        internal IEnumerable<Fragment> InContainer(int id) => Added.Where(f => f.ContainerId == id).ToList();

        internal void DispatchStart()
        {
            foreach (var f in Added.ToList())
            {
                f.Start();
            }
        }

        internal void DispatchResume()
        {
            foreach (var f in Added.ToList())
            {
                f.Resume();
            }
        }

        internal void DispatchPause()
        {
            foreach (var f in Added.ToList())
            {
                f.Pause();
            }
        }

        internal void DispatchStop()
        {
            foreach (var f in Added.ToList())
            {
                f.Stop();
            }
        }

        internal void DispatchDestroy()
        {
            foreach (var f in Added.ToList())
            {
                f.DestroyView();
            }
        }
    }

    /// <summary>Stand-in for the support FragmentTransaction: executed on the UI loop at Commit.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager _manager;
        readonly List<Op> _ops = new List<Op>();
        readonly List<Op> _done = new List<Op>();
        bool _backStack;

        sealed class Op
        {
            public string Kind;
            public int ContainerId;
            public Fragment Fragment;
            public string Tag;
        }

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            _ops.Add(new Op { Kind = "add", ContainerId = containerViewId, Fragment = fragment, Tag = tag });
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            _ops.Add(new Op { Kind = "replace", ContainerId = containerViewId, Fragment = fragment, Tag = tag });
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            _ops.Add(new Op { Kind = "remove", Fragment = fragment });
            return this;
        }

        /// <summary>
        /// The name is not recorded here, unlike the support library, which keeps it for popping
        /// back by name.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name)
        {
            _backStack = true;
            return this;
        }

        /// <summary>
        /// Always returns 0 here, while the support library returns the new back-stack entry's id,
        /// or a negative number when the transaction was not added to the back stack.
        /// </summary>
        public int Commit()
        {
            global::Android.App.StandIn.Post(Execute);
            return 0;
        }

        void Execute()
        {
            if (_manager.Activity == null || _manager.Activity.IsDestroyed)
            {
                return;
            }
            foreach (var op in _ops)
            {
                switch (op.Kind)
                {
                    case "replace":
                        foreach (var old in _manager.InContainer(op.ContainerId))
                        {
                            _manager.RemoveFragment(old, _backStack);
                            _done.Add(new Op { Kind = "remove", ContainerId = op.ContainerId, Fragment = old, Tag = old.FragmentTag });
                        }
                        _manager.AddFragment(op.Fragment, op.ContainerId, op.Tag, false);
                        _done.Add(new Op { Kind = "add", ContainerId = op.ContainerId, Fragment = op.Fragment });
                        break;
                    case "add":
                        _manager.AddFragment(op.Fragment, op.ContainerId, op.Tag, false);
                        _done.Add(op);
                        break;
                    case "remove":
                        var container = op.Fragment.ContainerId;
                        _manager.RemoveFragment(op.Fragment, _backStack);
                        _done.Add(new Op { Kind = "remove", ContainerId = container, Fragment = op.Fragment, Tag = op.Fragment.FragmentTag });
                        break;
                }
            }
            if (_backStack)
            {
                _manager.PushBackStack(this);
            }
            _manager.Changed();
        }

        /// <summary>Undoes the transaction: added fragments go, removed ones are shown again.</summary>
        internal void Reverse()
        {
            for (var i = _done.Count - 1; i >= 0; i--)
            {
                var op = _done[i];
                if (op.Kind == "add")
                {
                    _manager.RemoveFragment(op.Fragment, false);
                }
                else
                {
                    _manager.AddFragment(op.Fragment, op.ContainerId, op.Tag, true);
                }
            }
        }
    }

    /// <summary>Stand-in for the support ActivityCompat.</summary>
    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
    }
}
