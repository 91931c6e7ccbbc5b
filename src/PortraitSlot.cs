/*
 * Builds an offscreen portrait of one character. The constructor spawns a camera that draws into
 * its own render texture, picks a male or female portrait model, applies the character's
 * facial-feature slice offsets and builds the geometry. Update then runs a two-step state machine.
 * Its first call only advances the state so the camera can draw. Its second call copies the render
 * texture into a Texture2D and destroys the camera, render texture and renderer object.
 * sm_portraitCounter is shared by all slots and moves each new portrait further along the x axis.
 */
using System;
using GLib;
using GLib.XML;
using UnityEngine;

public class PortraitSlot
{
	/// <summary>
	/// Stages of the capture, advanced only by Update and in declaration order.
	/// </summary>
	private enum PortraitSlotState
	{
		INITIALIZED = 0,
		RENDERING = 1,
		RENDERED = 2
	}

	/// <summary>
	/// X coordinate of the first portrait; each later slot sits further toward negative x.
	/// </summary>
	public static readonly float PORTRAIT_POSITON = -200f;

	public static readonly float PORTRAIT_SPACING = 2f;

	public EntityIDPointer<Entity> m_character;

	public AnimModelInstance m_animModelInstance;

	/// <summary>
	/// Counts constructed slots across all instances and is never decremented here, so each slot
	/// gets its own x offset even after others are destroyed.
	/// </summary>
	public static int sm_portraitCounter = 0;

	private RenderTexture m_portraitRenderTexture;

	/// <summary>
	/// Stays null until the second Update call copies the rendered image; after that it is the only
	/// portrait image left.
	/// </summary>
	public Texture2D m_portraitTexture;

	public Vector3 m_position;

	private RendererObject m_rendererObject;

	public GameObject m_portraitCamera;

	public Vector2i m_size;

	public bool m_hidden;

	private PortraitSlotState m_state;

	public PortraitSlot(GameObject cameraPrefab, GameObject parent, Vector2i size, Entity character)
	{
		m_size = size;
		m_state = PortraitSlotState.INITIALIZED;
		m_character = character;
		// Example: with the counter at 3, x = -200 - 3 * 2 = -206; the camera below uses the same
		// x with z at -20, so it faces this slot's geometry.
		m_position = new Vector3(PORTRAIT_POSITON - sm_portraitCounter * PORTRAIT_SPACING, 0f, 0f);
		// Depth buffer of 16 bits.
		m_portraitRenderTexture = new RenderTexture(m_size.m_x, m_size.m_y, 16, RenderTextureFormat.Default);
		m_portraitRenderTexture.name = "PortraitRenderTexture" + character.Name;
		m_portraitCamera = UnityEngine.Object.Instantiate(cameraPrefab);
		m_portraitCamera.transform.SetParent(parent.transform);
		m_portraitCamera.transform.position = new Vector3(PORTRAIT_POSITON - PORTRAIT_SPACING * sm_portraitCounter, 0f, -20f);
		Camera camera = m_portraitCamera.GetComponent<Camera>();
		camera.transparencySortMode = TransparencySortMode.Orthographic;
		camera.targetTexture = m_portraitRenderTexture;
		m_portraitCamera.name = "PortraitCamera" + character.Name;
		// Any gender entry whose ID is not "GENDER_MALE" gets the female model.
		m_animModelInstance = new AnimModelInstance(StreamingAssetManager.GetInstance().GetAnimModel((character.GetComponent<Lopital.CharacterPersonalInfoComponent>().m_personalInfo.m_gender.Entry.DatabaseID.ToString() != "GENDER_MALE") ? "female_portrait_model.xml" : "male_portrait_model.xml"), null);
		Texture animatedModelTexture = StreamingAssetManager.GetInstance().GetAnimatedModelTexture("AnimatedModels/Textures/" + m_animModelInstance.m_animModel.m_textureFilename);
		Lopital.AnimModelComponent animModelComponent = character.GetComponent<Lopital.AnimModelComponent>();
		m_rendererObject = AnimatedModelRenderer.CreateRendererObject(AnimatedModelType.PORTRAIT, "PortraitGeometry" + character.Name, animatedModelTexture, parent, null);
		m_rendererObject.m_gameObject.transform.position = m_position;
		m_rendererObject.m_gameObject.transform.SetParent(parent.transform);
		// Offsets are cleared first; each feature then sets the slices it lists.
		m_animModelInstance.resetSliceOffsets();
		SetOffsets(animModelComponent.m_state.m_face.m_hair.Entry, m_animModelInstance);
		SetOffsets(animModelComponent.m_state.m_face.m_beard.Entry, m_animModelInstance);
		SetOffsets(animModelComponent.m_state.m_face.m_wrinkles.Entry, m_animModelInstance);
		if (animModelComponent.m_state.m_face.m_nose != null)
		{
			SetOffsets(animModelComponent.m_state.m_face.m_nose.Entry, m_animModelInstance);
		}
		if (animModelComponent.m_state.m_face.m_mouth != null)
		{
			SetOffsets(animModelComponent.m_state.m_face.m_mouth.Entry, m_animModelInstance);
		}
		// Characters with the pirate perk get a fixed x offset of 5 on the "eyes" slice instead of
		// their eye and glasses features.
		if (character.GetComponent<Lopital.PerkComponent>().m_perkSet.HasPerk("PERK_PIRATE"))
		{
			m_animModelInstance.setSliceOffset("eyes", new Vector2f(5f, 0f));
		}
		else
		{
			SetOffsets(animModelComponent.m_state.m_face.m_eyes.Entry, m_animModelInstance);
			SetOffsets(animModelComponent.m_state.m_face.m_glasses.Entry, m_animModelInstance);
		}
		// The instance is updated with the final offsets before geometry is built from it.
		m_animModelInstance.update(null);
		AnimatedModelRenderer.Instance.CreateGeometry(true, m_animModelInstance, m_rendererObject, 1f, 30f, character.GetComponent<Lopital.AnimModelComponent>().m_state.m_colorHair, character.GetComponent<Lopital.AnimModelComponent>().m_state.m_colorSkin, character.GetComponent<Lopital.AnimModelComponent>().m_state.m_clothes.m_colorClothesTop, character.GetComponent<Lopital.AnimModelComponent>().m_state.m_clothes.m_colorClothesCoat, character.GetComponent<Lopital.AnimModelComponent>().m_state.m_clothes.m_colorClothesPants, Vector3.one, 1f, false, null, Vector2.zero, AnimatedModelRendererFilter.ALL, true);
		// Incremented last, so this slot's position used the counter's value from before its own
		// construction.
		sm_portraitCounter++;
	}

	/// <summary>
	/// Copies each texture offset of a feature into the model as a slice offset, with TextureID as
	/// x and 0 as y; a null feature adds nothing.
	/// </summary>
	private static void SetOffsets(GameDBFacialFeature feature, AnimModelInstance animModelInstance)
	{
		if (feature != null)
		{
			foreach (GameDBTextureOffset textureOffset in feature.TextureOffsets)
			{
				animModelInstance.setSliceOffset(textureOffset.SliceID, new Vector2f(textureOffset.TextureID, 0f));
			}
		}
	}

	/// <summary>
	/// Before the capture this returns the live render texture; once Update has freed it, it
	/// returns the copied Texture2D.
	/// </summary>
	public Texture GetTexture()
	{
		if (m_portraitRenderTexture != null)
		{
			return m_portraitRenderTexture;
		}
		else
		{
			return m_portraitTexture;
		}
	}

	/// <summary>
	/// Frees whichever resources still exist, so it can run before or after the capture in Update.
	/// </summary>
	public void Destroy()
	{
		if (m_portraitCamera != null)
		{
			UnityEngine.Object.DestroyImmediate(m_portraitCamera);
		}
		if (m_portraitTexture != null)
		{
			UnityEngine.Object.DestroyImmediate(m_portraitTexture);
		}
		if (m_portraitRenderTexture != null)
		{
			UnityEngine.Object.DestroyImmediate(m_portraitRenderTexture);
		}
		if (m_rendererObject != null)
		{
			m_rendererObject.Destroy();
			m_rendererObject = null;
		}
	}

	public void Update()
	{
		// This call only advances the state, leaving a frame for the camera to draw into the
		// target texture before it is read.
		if (m_state == PortraitSlotState.INITIALIZED)
		{
			m_state = PortraitSlotState.RENDERING;
		}
		else if (m_state == PortraitSlotState.RENDERING)
		{
			// Created with mipmaps.
			m_portraitTexture = new Texture2D(m_size.m_x, m_size.m_y, TextureFormat.ARGB32, true);
			// ReadPixels reads from the active render texture, so it is bound here and unbound
			// right after the copy.
			RenderTexture.active = m_portraitRenderTexture;
			m_portraitTexture.ReadPixels(new Rect(0f, 0f, m_size.m_x, m_size.m_y), 0, 0);
			// Apply uploads the read pixels so the texture can be drawn.
			m_portraitTexture.Apply();
			RenderTexture.active = null;
			// Once copied, the camera, render texture and geometry are no longer needed;
			// GetTexture now falls through to m_portraitTexture, and later Update calls do
			// nothing.
			UnityEngine.Object.DestroyImmediate(m_portraitCamera);
			m_portraitCamera = null;
			UnityEngine.Object.DestroyImmediate(m_portraitRenderTexture);
			m_portraitRenderTexture = null;
			m_rendererObject.Destroy();
			m_rendererObject = null;
			m_state = PortraitSlotState.RENDERED;
		}
	}
}
