// Stand-in for FairyGUI's GList: items of the default item's class, all rendered at once.
using System.Collections.Generic;

namespace FairyGUI
{
    public delegate void ListItemRenderer(int index, GObject item);

    public class GList : GComponent
    {
        private readonly List<GObject> _pool = new List<GObject>();

        public string defaultItem { get; set; }
        public ListItemRenderer itemRenderer { get; set; }
        public int selectedIndex { get; set; } = -1;

        // Grows or shrinks the items (reusing removed ones), then renders every item.
        public int numItems
        {
            get { return numChildren; }
            set
            {
                while (numChildren > value)
                {
                    var item = GetChildAt(numChildren - 1);
                    RemoveChild(item);
                    _pool.Add(item);
                }
                while (numChildren < value)
                {
                    GObject item;
                    if (_pool.Count > 0) { item = _pool[_pool.Count - 1]; _pool.RemoveAt(_pool.Count - 1); }
                    else item = UIPackage.CreateObjectFromURL(defaultItem);
                    if (item == null) break;
                    AddChild(item);
                }
                RefreshVirtualList();
            }
        }

        // Every item is built and rendered here, so a virtual list is a plain one.
        public void SetVirtual() { }

        public void RefreshVirtualList()
        {
            if (itemRenderer == null) return;
            for (int i = 0; i < numChildren; i++) itemRenderer(i, GetChildAt(i));
        }

        // Selection only marks the index; there is no scrolling here.
        public void AddSelection(int index, bool scrollItToView)
        {
            selectedIndex = index;
        }

        public override void Dispose()
        {
            if (isDisposed) return;
            base.Dispose();
            foreach (var item in _pool) item.Dispose();
            _pool.Clear();
        }
    }
}
