/*
 * Extension methods that search a transform's whole subtree by name, depth first, returning either
 * the first match or every match.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TransformExtension
{
     public static Transform FindChildByRecursive(this Transform aParent, string aName)
     {
         // Direct children are tried first; the search descends child by child only when none of
         // them matches.
         Transform result = aParent.Find(aName);
         if (result != null)
         {
             return result;
         }

         foreach (Transform child in aParent)
         {
             result = child.FindChildByRecursive(aName);
             if (result != null)
             {
                 return result;
             }
         }

         // Null means no transform anywhere below aParent has that name.
         return null;
     }

     public static List<Transform> FindChildrenByRecursive(this Transform aParent, string aName)
     {
         List<Transform> list = new List<Transform>();

         // Find yields one transform per level, so same-named siblings add only the first, though
         // matches in separate subtrees are all collected.
         Transform result = aParent.Find(aName);
         if (result != null)
         {
             list.Add(result);
         }

         foreach (Transform child in aParent)
         {
             List<Transform> foundTransforms = child.FindChildrenByRecursive(aName);

             foreach (Transform foundTransform in foundTransforms)
             {
                 list.Add(foundTransform);
             }
         }

         return list;
     }
}
