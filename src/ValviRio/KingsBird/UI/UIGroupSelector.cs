/*
 * Treats this transform's direct children as a group in which one is shown at a time, tracked by
 * sibling index. On enable it can hide every child and then show a start child chosen by index or
 * by object. ActiveIndex, ActiveObject and ActiveName all end in the index setter, which hides the
 * previous child, clamps the index and shows the new one.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace ValviRio.KingsBird.UI
{
    public class UIGroupSelector : MonoBehaviour
    {
        [Tooltip("Less than zero to disable")]
        public int OnEnableIndex = -1;

        public GameObject OnEnableObject = null;

        /// <summary>
        /// Index of the shown child; it starts at 0, so child 0 counts as active before anything is
        /// set.
        /// </summary>
        private int activeidx = 0;

        public Transform this[int i]
        {
            get
            {
                // The index wraps: with 5 children, i of 7 returns child 2.
                return transform.GetChild(i % Count);
            }
        }

        public void OnEnable()
        {
            // With neither option set, the children keep their current active states.
            if(OnEnableIndex < 0 && OnEnableObject == null)
            {
                return;
            }

            foreach(Transform t in EnumerableTransform)
            {
                t.gameObject.SetActive(false);
            }

            if(OnEnableIndex >= 0)
            {
                // The index wins when both options are set.
                ActiveIndex = OnEnableIndex;
            }
            else if(OnEnableObject != null)
            {
                ActiveObject = OnEnableObject;
            }
        }

        public int Count
        {
            get
            {
                return transform.childCount;
            }
        }

        public int ActiveIndex
        {
            get
            {
                return activeidx;
            }
            set
            {
                // Only the previously active child is hidden; other children keep their state.
                ActiveObject.SetActive(false);

                // Keeps the index in range: with 4 children, 9 becomes 3 and -2 becomes 0.
                activeidx = Mathf.Clamp(value, 0, Count - 1);

                ActiveObject.SetActive(true);
            }
        }

        public GameObject ActiveObject
        {
            get
            {
                return transform.GetChild(activeidx).gameObject;
            }
            set
            {
                SetIdxIfChild(value.transform);
            }
        }

        public string ActiveName
        {
            get
            {
                return ActiveObject.name;
            }
            set
            {
                // Find takes a name path, so a match deeper than one level is rejected by
                // SetIdxIfChild.
                SetIdxIfChild(transform.Find(value));
            }
        }

        private void SetIdxIfChild( Transform value )
        {
            // Objects that are not direct children (none found, or a root) are ignored and the
            // selection stays.
            if(value != null && value.transform.parent != null && value.transform.parent.GetInstanceID() == transform.GetInstanceID())
            {
                ActiveIndex = value.transform.GetSiblingIndex();
            }
        }

        /// <summary>
        /// Sets activeidx directly and changes no child's active state.
        /// </summary>
        private void FindIdxWithPredicate( System.Func<Transform, bool> predicate )
        {
            Transform t = EnumerableTransform.FirstOrDefault(predicate);

            if(t != null)
            {
                activeidx = t.GetSiblingIndex();
            }
        }

        private IEnumerable<Transform> EnumerableTransform
        {
            get
            {
                // Enumerates only direct children, in sibling order.
                return transform.Cast<Transform>();
            }
        }
    }
}
