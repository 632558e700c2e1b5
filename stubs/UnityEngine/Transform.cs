// Stand-in for UnityEngine's Transform: parent/children hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }

        public Vector3 position
        {
            get { return parentField is null ? lp : parentField.TransformPoint(lp); }
            set { lp = parentField is null ? value : parentField.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentField is null ? lr : parentField.rotation * lr; }
            set { lr = parentField is null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale => parentField is null ? ls : Vector3.Scale(parentField.lossyScale, ls);

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lp + lr * Vector3.Scale(ls, p);
            return parentField is null ? v : parentField.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(lr) * ((parentField is null ? p : parentField.InverseTransformPoint(p)) - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;


        public Transform parent { get { return parentField; } set { SetParent(value, true); } }

        public void SetParent(Transform p) => SetParent(p, true);

        // worldPositionStays keeps world position, rotation and scale; otherwise the local values stay.
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentField)) return;
            bool was = go.activeInHierarchy;
            Vector3 wp = position, wsc = lossyScale;
            Quaternion wr = rotation;
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = p is null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(wsc.x, ps.x), Div(wsc.y, ps.y), Div(wsc.z, ps.z));
            }
            EngineLoop.ActiveChanged(go, was);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Walks a copy of the child list taken when the loop starts, so reparenting or destroying
        /// children during the loop does not change what is visited; Unity's enumerator indexes the
        /// live child list.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // Direct child by name, or an "a/b" path; inactive children too.
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public void Rotate(Vector3 euler, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) lr = lr * Quaternion.Euler(euler);
            else rotation = Quaternion.Euler(euler) * rotation;
        }
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);

        public void Translate(Vector3 v, Space relativeTo = Space.Self) => position += relativeTo == Space.Self ? rotation * v : v;

        internal void CopyLocal(Transform t) { lp = t.lp; lr = t.lr; ls = t.ls; }
    }
}
