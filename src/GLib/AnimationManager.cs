/*
 * Keeps one animation registry per controller name in a static map, creating each on first
 * request; every registry holds cloned animations whose key frames get bone indices from a
 * skeleton when added.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GLib
{
	public class AnimationManager
	{
		/// <summary>
		/// Entries are never removed.
		/// </summary>
		static Dictionary<string, AnimationManager> sm_managers = new Dictionary<string, AnimationManager> ();

		Dictionary<string, Animation> m_animations = new Dictionary<string, Animation> ();

		public AnimationManager ()
		{
		}

		public static AnimationManager GetAnimationManager(string controllerName) {
			if (!sm_managers.ContainsKey(controllerName)) {
				sm_managers[controllerName] = new AnimationManager();
			}
			return sm_managers[controllerName];
		}

		public bool HasAnimation(string animationName) {
			return m_animations.ContainsKey (animationName);
		}

		public Animation GetAnimation(string animationName) {
			// An unknown name throws KeyNotFoundException, so check HasAnimation first.
			return m_animations[animationName];
		}

		public void AddAnimation(string animationName, Animation animation, AnimModelSkeletonInstance skeletonInstance) {
			// Cloning keeps bone-index building off the caller's animation; reusing a name
			// replaces the earlier entry.
			m_animations[animationName] = animation.clone();
			foreach (KeyFrame frame in m_animations[animationName].m_keyFrames) {
				frame.buildBoneIndices(skeletonInstance.m_skeleton);
			}
		}
	}
}
