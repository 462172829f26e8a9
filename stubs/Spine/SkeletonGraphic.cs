// Stand-in for spine-unity's SkeletonDataAsset, SkeletonGraphic and BoneFollowerGraphic (Spine runtime not available here): animation state runs, drawing is plain.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    /// <summary>
    /// The skeleton data the host gives a SkeletonGraphic: arguments "NAME=SECONDS" (an animation and
    /// its duration) and "skins=A,B" (skin names), as separate strings or in one space-separated
    /// string, e.g. new SkeletonDataAsset("idle=2.0 tap1=1.0 skins=snail_default,snail_summer").
    /// </summary>
    public class SkeletonDataAsset
    {
        private readonly SkeletonData data = new SkeletonData();

        public SkeletonDataAsset(params string[] args)
        {
            foreach (string arg in args)
            {
                foreach (string word in arg.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = word.IndexOf('=');
                    string key = word.Substring(0, eq), value = word.Substring(eq + 1);
                    if (key == "skins")
                    {
                        foreach (string skin in value.Split(',')) data.skins.Add(new Skin(skin));
                    }
                    else
                    {
                        data.animations.Add(new Animation(key, float.Parse(value, CultureInfo.InvariantCulture)));
                    }
                }
            }
        }

        public SkeletonData GetSkeletonData(bool quiet)
        {
            return data;
        }
    }

    /// <summary>A UI graphic that owns a Skeleton and an AnimationState, advanced by Time.deltaTime each frame.</summary>
    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;

        private Skeleton skeleton;
        private AnimationState state;

        public SkeletonData SkeletonData { get { return skeletonDataAsset == null ? null : skeletonDataAsset.GetSkeletonData(false); } }
        public Skeleton Skeleton { get { return skeleton; } }
        public AnimationState AnimationState { get { return state; } }

        private void Awake()
        {
            // A clone may carry its source's state; each instance builds its own.
            skeleton = null;
            Initialize(false);
        }

        /// <summary>Builds the skeleton and animation state, unless built already and not overwriting.</summary>
        public void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            skeleton = new Skeleton(SkeletonData);
            state = new AnimationState(SkeletonData);
        }

        private void Update()
        {
            if (state != null) state.Update(Time.deltaTime);
        }
    }

    /// <summary>Would place this object on a bone of the skeleton each frame; here it keeps its settings only.</summary>
    public class BoneFollowerGraphic : MonoBehaviour
    {
        public SkeletonGraphic skeletonGraphic;
        public string boneName;
        public bool followBoneRotation = true;
        public bool followLocalScale;

        public bool SetBone(string name)
        {
            boneName = name;
            return skeletonGraphic != null;
        }
    }
}
