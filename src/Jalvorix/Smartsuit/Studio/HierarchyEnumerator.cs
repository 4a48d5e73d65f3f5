/*
 * Walks a transform and its descendants depth-first, yielding each parent before its children in
 * child-index order. Any transform in the ignore list is skipped together with its whole subtree,
 * so ignoring the root yields nothing. The walk is lazy and reads the hierarchy as it iterates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class HierarchyEnumerator : IEnumerable<Transform>
    {
        private Transform trans;
        private List<Transform> ignore;
        
        public HierarchyEnumerator(Transform trans, List<Transform> ignore)
        {
            this.trans = trans;
            this.ignore = ignore;
        }

        private IEnumerable<Transform> ChildEnum(Transform trans)
        {
            if (ignore.Contains(trans))
            {
                yield break;
            }
            yield return trans;
            for (int i = 0; i < trans.childCount; i++)
            {
                foreach (var item in ChildEnum(trans.GetChild(i)))
                {
                    yield return item;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<Transform> GetEnumerator()
        {
            foreach (var item in ChildEnum(trans))
            {
                yield return item;
            }
        }
    }
}
