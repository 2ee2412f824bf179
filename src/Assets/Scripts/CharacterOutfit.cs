/*
 * Builds a character's look: it picks skin, shirt, pants, hat and face prop IDs (from a saved slot
 * via SetPlayerOutfit or at random via RandomizeOutfit), composites the skin and clothing into one
 * 256x256 texture on a private material copy, and instantiates the head props under the
 * Character's head. Peaceful characters apply their preset IDs once, from Update, on the first
 * frame after Start. Start marks non-peaceful ones as already started, so their outfit changes
 * only through the public calls. After the first call, UpdateTexture reuses its material and
 * texture, so later outfit changes overwrite the same pixels.
 */
using UnityEngine;



public class CharacterOutfit : MonoBehaviour
{
    [HideInInspector]
    public Character character;
    public SkinnedMeshRenderer bodyRenderer;
    Material material;
    public int headPieceID = -1;
    public int facePropID = -1;
    /// <summary>
    /// Indices into OutfitManager's skin, shirt and pants lists; a negative upperID or lowerID
    /// means no shirt or pants overlay.
    /// </summary>
    public int skinID, upperID, lowerID;
    OutfitProp hat;
    OutfitProp faceProp;
    bool isLateStarted;
    /// <summary>
    /// The composited result lives in texture and is kept across calls; upper, lower and skin are
    /// only held during UpdateTexture and are cleared at its end.
    /// </summary>
    Texture2D texture, upper, lower, skin;
    Color skinColor;
    Color overlayColor;
    bool useOverlay;

    void Start( )
    {
        character = GetComponent<Character>( );
        if ( character.isPeaceful == false )
        {
            isLateStarted = true;
        }
        
    }

    void LateStart()
    {
        UpdateTexture( );
        SetHeadPiece( headPieceID );
        SetFaceProp( facePropID );
        isLateStarted = true;
    }

    public void SetPlayerOutfit(int index)
    {
        CharacterCustomizer.instance.Load(index, out skinID, out headPieceID, out facePropID, out upperID, out lowerID);
        UpdateTexture();
        SetHeadPiece(headPieceID);
        SetFaceProp(facePropID);
        // LateStart repeats the three calls above and also sets isLateStarted, so Update will not
        // apply the IDs again.
        LateStart();
    }

    public void RandomizeOutfit()
    {
        OutfitManager.instance.GetRandomOutfit(out skinID, out headPieceID, out facePropID, out upperID, out lowerID);
        UpdateTexture();
        SetFaceProp(facePropID);
        SetHeadPiece(headPieceID);
    }

    void Update()
    {
        if ( character.isPeaceful && isLateStarted == false )
        {
            LateStart( );
        }
    }

    public void UpdateTexture()
    {
        if (bodyRenderer == false)
        {
            bodyRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        }

        if (bodyRenderer == false)
        {
            return;
        }

        // Created once per component as a copy of the level's base material with the character
        // shader; _Shadow is copied from whatever material the renderer had before the first swap.
        if (null == material)
        {
            material = new Material(Level.Current.baseMaterial);
            material.shader = Shader.Find("Lanrato/Unified Lightmapped");
            material.SetFloat("_Shadow", bodyRenderer.sharedMaterial.GetFloat("_Shadow"));
        }

        if (null == texture)
        {
            // A linear, mipmapped ARGB texture whose size matches the 256x256 loop below; the
            // skin, shirt and pants textures must be readable for GetPixel to work.
            texture = new Texture2D(256, 256, TextureFormat.ARGB32, true, true);
        }
        upper = null;
        lower = null;
       
        // Any out-of-range skinID, negative or past the end, falls back to skin 0.
        if (skinID < 0)
        {
            skinID = 0;
        }

        if (skinID > OutfitManager.instance.skins.Length - 1)
        {
            skinID = 0;
        }
        skin = OutfitManager.instance.skins[skinID].texture;
        if (upperID > -1)
        {
            upper = OutfitManager.instance.GetShirt(upperID).texture;
        }
        if (lowerID > -1)
        {
            lower = OutfitManager.instance.GetPants(lowerID).texture;
        }

        // Quadrant layout: the lower-left quadrant (x and y below 128) takes pants pixels at the
        // same coordinates, and the upper-right takes shirt pixels shifted by 128, so pixel
        // (200,150) reads shirt (72,22); the other two quadrants are skin only.
        for (int y = 0; y < 256; ++y )
        {
            for( int x = 0 ; x < 256; ++x )
            {
                skinColor = skin.GetPixel(x, y);
                useOverlay = false;
                overlayColor = Color.white;
                
                if (null != lower && x < 128 && y < 128)
                {
                    overlayColor = lower.GetPixel(x, y);
                    useOverlay = true;
                }
                else if (null != upper && x > 127 && y > 127)
                {
                    overlayColor = upper.GetPixel(x-128, y-128);
                    useOverlay = true;
                }

                if (useOverlay)
                {
                    skinColor = BlendColors(skinColor, overlayColor);
                }



                texture.SetPixel(x, y, skinColor);
            }
        }

        // Apply uploads the pixels and rebuilds the mipmaps; assigning sharedMaterial swaps in
        // this per-character copy.
        texture.Apply();
        material.mainTexture = texture;
        bodyRenderer.sharedMaterial = material;
        upper = null;
        lower = null;
        skin = null;
    }

    public void SetHeadPiece(int index)
    {
        headPieceID = index;
        // Any existing hat is destroyed immediately before the new one is made, so at most one hat
        // exists; index -1 just removes it.
        if ( hat )
        {
            DestroyImmediate( hat.gameObject );
        }

        if ( index > -1 )
        {
            hat = Instantiate( OutfitManager.instance.GetHat(headPieceID).prop );
            // Parented to the head, so the prop's own offset and rotation are applied in
            // head-local space.
            hat.transform.parent = GetComponent<Character>().head.transform;
            hat.transform.localPosition = hat.offset;
            hat.transform.localRotation = Quaternion.Euler(hat.rotation);
            var renderers = hat.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; ++i)
            {
                MaterialUtility.UpdateMaterialParameters();
            }
        }
    }

    public void SetFaceProp(int index)
    {
        facePropID = index;
        if (faceProp)
        {
            DestroyImmediate(faceProp.gameObject);
        }

        if (index > -1)
        {
            faceProp = Instantiate(OutfitManager.instance.GetFace(facePropID).prop);
            faceProp.transform.parent = GetComponent<Character>().head.transform;
            faceProp.transform.localPosition = faceProp.offset;
            faceProp.transform.localRotation = Quaternion.Euler(faceProp.rotation);          
            var renderers = faceProp.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; ++i)
            {
                MaterialUtility.UpdateMaterialParameters();
            }
        }
    }

    /// <summary>
    /// Per-pixel rule: a pure-black overlay (grayscale 0) keeps the skin colour but takes the
    /// overlay's alpha. A neutral gray up to 3/64 darkens the skin by 1 - gray*3.3, so gray 0.04
    /// gives occlusion 0.868. Any other colour fully replaces the skin, since blend is 1.
    /// </summary>
    Color BlendColors( Color skin, Color overlay )
    {
        Color final = new Color( 1f, 1f, 1f, 1f );
        
        float blend = overlay.grayscale == 0f ? 0 : 1;
        //make black and the darkest gray shirts still have good shadows
        if (overlay.r == overlay.g && overlay.g == overlay.b && overlay.grayscale > 0f && overlay.grayscale <= 3f/64f )
        {
            float gray = overlay.grayscale;
            float occlusion = Mathf.Clamp01( 1f - gray * 3.3f  );
            final.r = skin.r * occlusion;
            final.g = skin.g * occlusion;
            final.b = skin.b * occlusion;
            final.a = skin.a * occlusion;
        }
        else //otherwise, overlay
        {
            final.r = Mathf.Lerp(skin.r, overlay.r, blend);
            final.g = Mathf.Lerp(skin.g, overlay.g, blend);
            final.b = Mathf.Lerp(skin.b, overlay.b, blend);
            final.a = overlay.a;
        }
        return final;
    }



  
}
