using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

using DriftwoodIsland.Data;
using PathologicalGames;

namespace DriftwoodIsland
{
    public class ImageItemView : StoryItemView
    {
        [SerializeField]
        protected RectTransform container;
        [SerializeField]
        protected BasicView view;

        public override void Init()
        {
            base.Init();
        }

        public void Create(string type, string id)
        {
            switch(type)
            {
                case "person":
                    {
                        CreatePerson(id);
                    }
                    break;
                case "icon":
                    {
                        CreateImage(id);
                    }
                    break;
                default:
                    {
                        CreateImage(id);
                    }
                    break;
            }
        }

        private void CreatePerson(string id)
        {
            var characterView = PoolManager.Pools["views"].Spawn("CharacterView").GetComponent<CharacterView>();
            characterView.Init();
            characterView.transform.SetParent(container, false);

            var person = Collection.GetObject<Person>(id);
            characterView.Person = person;

            view = characterView;

            characterView.transform.localScale = Vector3.one;
            transform.localScale = Vector3.one;
        }

        private void CreateImage(string id)
        {
            var instanceObject = Collection.GetObject(id);
            if (instanceObject == null)
            {
                return;
            }

            IconInfo iconInfo = null;
            if (instanceObject is Location)
            {
                iconInfo = (instanceObject as Location).IconInfo;
            }
            else if (instanceObject is Person)
            {
                iconInfo = (instanceObject as Person).IconInfo;
            }
            else if (instanceObject is Item)
            {
                iconInfo = (instanceObject as Item).IconInfo;
            }

            if (iconInfo == null)
            {
                return;
            }

            var imageView = PoolManager.Pools["views"].Spawn("ImageView").GetComponent<ImageView>();
            imageView.Init();
            imageView.transform.SetParent(container, false);

            imageView.Sprite = Collection.GetIcon(iconInfo.IconId);

            view = imageView;

            imageView.transform.localScale = Vector3.one;
            transform.localScale = Vector3.one;
        }

        public override void Refresh()
        {
            if (view == null)
            {
                return;
            }

        }

        public override void Clear()
        {
            base.Clear();

            if (view != null && PoolManager.Pools["views"].IsSpawned(view.transform))
            {
                view.Clear();
                PoolManager.Pools["views"].Despawn(view.transform);
                view = null;
            }
        }
    }
}
