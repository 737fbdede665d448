/*
 * Turns a flat list of items into a tree. It asks the static IsParentOf delegate whether one item
 * is the parent of another, so the delegate must be assigned before BuildTree is called. Every
 * node scans the whole list for its children, so n items cost about n squared delegate calls.
 */
using System.Collections.Generic;

namespace EVTAVAN.ARC.Engine.BusinessObjects.EmailXml
{
    public class ArcTree<T>
    {
        public T Parent { get; set; }
        public T Current { get; internal set; }
        public IList<ArcTree<T>> Children { get; set; }

        public delegate bool IsParentDelegate(T root, T child);

        public static IsParentDelegate IsParentOf
        {
            get; internal set;
        }

        public static ArcTree<T> BuildTree(T root, IList<T> children)
        {
            // The root is given default(T) as its parent.
            return BuildTree(default(T), root, children);
        }

        private static ArcTree<T> BuildTree(T parent, T current, IList<T> children)
        {
            var result = new ArcTree<T>
            {
                Parent = parent,
                Current = current,
                Children = new List<ArcTree<T>>()
            };

            foreach (var child in children)
            {
                if (IsParentOf(current, child))
                {
                    // The relation must never lead back to an ancestor; if it did, this recursion
                    // would not end.
                    result.Children.Add(BuildTree(current, child, children));
                }
            }

            return result;
        }
    }
}
