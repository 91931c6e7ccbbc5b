/*
 * Holds a character's skin and hair colours, clothes and face in one state object, which is also
 * what gets saved, so loading passes that object back through the second constructor.
 * RevertToDefaultClothes is the only method here that changes anything: it copies the default
 * outfit into the current one and raises m_colorsDirty.
 */
using GLib;
using UnityEngine;

namespace Lopital
{
    /// <summary>
    /// The three colours of an outfit; the same type holds both the worn set and the default set.
    /// </summary>
    public class AnimModelClothes
    {
        public Vector3 m_colorClothesTop;
        public Vector3 m_colorClothesCoat;
        public Vector3 m_colorClothesPants;
    }

    /// <summary>
    /// The facial features a portrait is drawn with; an empty one draws nothing.
    /// </summary>
    public class AnimModelFace
    {
        public GameDBPointer<GameDBFacialFeature> m_hair;
        public GameDBPointer<GameDBFacialFeature> m_beard;
        public GameDBPointer<GameDBFacialFeature> m_wrinkles;
        public GameDBPointer<GameDBFacialFeature> m_nose;
        public GameDBPointer<GameDBFacialFeature> m_mouth;
        public GameDBPointer<GameDBFacialFeature> m_eyes;
        public GameDBPointer<GameDBFacialFeature> m_glasses;
    }

    public class AnimModelComponentStateData
    {
        public Vector3 m_colorSkin;
        public Vector3 m_colorHair;
        public AnimModelClothes m_clothes = new AnimModelClothes();
        public AnimModelClothes m_defaultClothes = new AnimModelClothes();
        public AnimModelFace m_face = new AnimModelFace();
    }

    /// <summary>
    /// A character's look: skin, hair and clothes colours. Animations and fading are drawing only
    /// and do nothing here.
    /// </summary>
    public class AnimModelComponent : GLib.Component
    {
        public AnimModelComponentStateData m_state;
        // the renderer reapplies the colours when set
        public bool m_colorsDirty;

        /// <summary>
        /// A new character starts with all colours at zero and no facial features chosen.
        /// </summary>
        public AnimModelComponent( Entity parent ) : base( parent )
        {
            m_state = new AnimModelComponentStateData();
        }

        /// <summary>
        /// On load, the given state object is kept as it is rather than copied, so the caller and
        /// this component share it.
        /// </summary>
        public AnimModelComponent( Entity parent, AnimModelComponentStateData state ) : base( parent )
        {
            m_state = state;
        }

        /// <summary>
        /// Returns the live state object itself, so saving picks up every change without a copy
        /// step.
        /// </summary>
        public override object GetPersistentData()
        {
            return m_state;
        }

        public override void Update( float deltaTime )
        {
        }

        public void RevertToDefaultClothes()
        {
            // A fresh object is built from the default values instead of pointing at
            // m_defaultClothes, so later edits to the worn clothes leave the defaults untouched.
            m_state.m_clothes = new AnimModelClothes
            {
                m_colorClothesTop = m_state.m_defaultClothes.m_colorClothesTop,
                m_colorClothesCoat = m_state.m_defaultClothes.m_colorClothesCoat,
                m_colorClothesPants = m_state.m_defaultClothes.m_colorClothesPants
            };
            m_colorsDirty = true;
        }

        public void ForceClothingStyle( string[] clothingStyleIDs, AnimModelClothes colors )
        {
        }

        public void PlayLyingAnimation( string animationID, bool loop )
        {
        }

        public void FadeOut( float seconds )
        {
        }
    }
}
