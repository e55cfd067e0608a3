/*
 * Lets child components be found with a call on the parent Transform, passing the search unchanged
 * to ObjUtils.FindChild.
 */
using UnityEngine;

namespace Torbedex.Net
{
    public static class TransformFindChildExtensions
    {
        /// <summary>
        /// transform.FindChild&lt;Text&gt;("txt_name")，同 ObjUtils.FindChild
        /// </summary>
        public static T FindChild<T>(this Transform parent, string name) where T : Component
        {
            return ObjUtils.FindChild<T>(parent, name);
        }
    }
}
