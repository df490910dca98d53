/*
 * The badges of one dial, one per key: AddTag puts a badge of a kind on a parent (or moves the
 * existing one), RemoveTag takes it away.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DriftwoodIsland
{
    public class TagManager
    {
        private readonly List<Tag> tags = new List<Tag>();

        public Tag AddTag(TagType type, object key, RectTransform parent)
        {
            if (parent == null)
            {
                return null;
            }

            tags.RemoveAll(tag => !tag);
            Tag found = tags.Find(tag => Equals(tag.Key, key));
            if (found == null)
            {
                found = new GameObject("Tag").AddComponent<Tag>();
                found.Key = key;
                tags.Add(found);
            }

            found.Type = type;
            found.transform.SetParent(parent, false);
            return found;
        }

        public void RemoveTag(object key)
        {
            Tag found = tags.Find(tag => tag && Equals(tag.Key, key));
            if (found != null)
            {
                tags.Remove(found);
                Object.Destroy(found.gameObject);
            }
        }
    }
}
