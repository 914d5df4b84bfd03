/*
 * Applies skin textures to the floor, table, cards and logo, skipping any change whose checksum
 * matches the one last applied for that slot. A floor or table change switches the renderer to its
 * cross shader and loads the new texture into _LayerTex. Update then ramps _LayerFade along
 * crossfadeCurve over crossfadeTime seconds, and at the end copies the layer into _MainTex and
 * restores the default shader. Card changes give each CardFrontInit the texture and cross shader,
 * and Update passes them the faded value with the default card shader. A fade field of -1 means
 * idle, and 0 to 1 is progress.
 */
using UnityEngine;
using System.Collections.Generic;
using SYNETOR.Utilities;


public class ETPGSkins : MonoBehaviour
{
    public MeshRenderer floorRenderer;

    public MeshRenderer tableRenderer;

    public CardFrontInit[] cardInits;

    public AnimationCurve crossfadeCurve;

    public float crossfadeTime = 0.5f;

    public Shader defaultFloorShader;

    public Shader crossFloorShader;

    public Shader defaultTableShader;

    public Shader crossTableShader;

    public Shader defaultCardShader;

    public Shader crossCardShader;

    private Texture2D cardBack; //card back as seen in the game (may be the default)

    private Texture2D defaultCardBack; //default card back, not the one seen in the game

    private Texture2D cardFront;

    private Texture2D defaultCardFront;

    private Texture2D logo;

    private Texture2D defaultLogo;

    /// <summary>
    /// Maps a slot key ("LogoSkin", "FloorSkin", "TableSkin", "CardBack", "CardFront") to the
    /// checksum last applied there. The default-card setters remove their key, so the next custom
    /// card skin is applied whatever its checksum.
    /// </summary>
    private Dictionary<string,string> currentSkins = new Dictionary<string, string>();

    /// <summary>
    /// -1 means no floor crossfade is running; 0 starts one, and Update advances it to 1 and then
    /// sets it back to -1.
    /// </summary>
    private float floorFade = -1.0f;

    private float tableFade = -1.0f;

    private float cardBackFade = -1.0f;

    private float cardFrontFade = -1.0f;

    /// <summary>
    /// Only stores the texture, with no crossfade; GetLogo returns it in preference to defaultLogo.
    /// </summary>
    public void SetLogoSkin( Texture2D logoSkin, string checkSum )
    {
        var key = "LogoSkin";

        // The first call for a key records the checksum. A later call with the same checksum
        // returns before anything changes: for example, calling twice with "a" applies once, then
        // "b" applies again.
        if( !currentSkins.ContainsKey( key ) )
        {
            currentSkins.Add( key, checkSum ); 
        }
        else
        {
            if( currentSkins[key] == checkSum )
                return;

            currentSkins[key] = checkSum;
        }

        if (SYNETORGlobals.Debugging)
            Debug.Log("Changing logo skin");

        logo = logoSkin;
    }

    public void SetFloorSkin(Texture2D floorSkin, string checkSum)
    {
        var key = "FloorSkin";

        if (!currentSkins.ContainsKey(key))
        {
            currentSkins.Add(key, checkSum);
        }
        else
        {
            if (currentSkins[key] == checkSum)
                return;

            currentSkins[key] = checkSum;
        }

        if (SYNETORGlobals.Debugging)
            Debug.Log("Changing floor skin");

        // The old texture stays in _MainTex while the new one sits in _LayerTex until Update
        // finishes the fade. Setting floorFade to 0 also restarts a fade already in progress, with
        // the layer texture replaced.
        floorRenderer.material.shader = crossFloorShader;
        floorRenderer.material.SetTexture("_LayerTex", floorSkin);
        floorFade = 0.0f;
    }

    public void SetTableSkin( Texture2D tableSkin, string checkSum )
    {
        var key = "TableSkin";

        if( !currentSkins.ContainsKey( key ) )
        {
            currentSkins.Add( key, checkSum );
        }
        else
        {
            if( currentSkins[key] == checkSum )
                return;

            currentSkins[key] = checkSum;
        }

        if (SYNETORGlobals.Debugging)
            Debug.Log("Changing table skin");

        // Same sequence as the floor: cross shader, new texture into _LayerTex, then the fade
        // restarts from 0.
        tableRenderer.material.shader = crossTableShader;
        tableRenderer.material.SetTexture("_LayerTex", tableSkin);
        tableFade = 0.0f;
    }

    /// <summary>
    /// Also sets cardBack to the default through UpdateCardBackTextures, so GetCardBack returns the
    /// default from then on.
    /// </summary>
    public void SetDefaultCardBackSkin(Texture2D cardBackSkin)
    {
        defaultCardBack = cardBackSkin;
        currentSkins.Remove("CardBack");
        UpdateCardBackTextures(defaultCardBack);
    }

    public void SetCardBackSkin( Texture2D cardBackSkin, string checkSum )
    {
        var key = "CardBack";

        if( !currentSkins.ContainsKey( key ) )
        {
            currentSkins.Add( key, checkSum );
        }
        else
        {
            if( currentSkins[key] == checkSum )
                return;

            currentSkins[key] = checkSum;
        }

        if (SYNETORGlobals.Debugging)
            Debug.Log("Changing card back skin");

        UpdateCardBackTextures( cardBackSkin );
    }

    /// <summary>
    /// Records the texture, hands it with the cross shader to every entry in cardInits, and starts
    /// the card-back fade.
    /// </summary>
    private void UpdateCardBackTextures( Texture2D cardBackSkin )
    {
        cardBack = cardBackSkin;

        foreach( var cardInit in cardInits )
        {
            cardInit.SetCardBack(cardBack, crossCardShader);
        }

        cardBackFade = 0.0f;
    }

    private void SetCardBackFades( float fadeVal )
    {
        foreach( var cardInit in cardInits )
        {
            cardInit.SetCardBackFade(fadeVal, defaultCardShader);
        }
    }

    public void SetDefaultCardFrontSkin( Texture2D cardFrontSkin )
    {
        defaultCardFront = cardFrontSkin;
        currentSkins.Remove("CardFront");
        // Dropping the "CardFront" key means a following SetCardFrontSkin is never skipped as a
        // repeat.
        UpdateCardFrontTextures(defaultCardFront);
    }

    public void SetCardFrontSkin( Texture2D cardFrontSkin, string checkSum )
    {
        var key = "CardFront";

        if( !currentSkins.ContainsKey( key ) )
        {
            currentSkins.Add( key, checkSum );
        }
        else
        {
            if( currentSkins[key] == checkSum )
                return;

            currentSkins[key] = checkSum;
        }

        if (SYNETORGlobals.Debugging)
            Debug.Log("Changing card front skin");

        UpdateCardFrontTextures( cardFrontSkin );
    }

    /// <summary>
    /// Stores the argument but sends GetCardFront() to the cards. With the custom card skin
    /// preference off, cards receive defaultCardFront even though cardFront now holds the new
    /// texture.
    /// </summary>
    private void UpdateCardFrontTextures( Texture2D cardFrontSkin )
    {
        cardFront = cardFrontSkin;

        foreach( var cardInit in cardInits )
        {
            cardInit.SetCardFront(GetCardFront(), crossCardShader);
        }

        cardFrontFade = 0.0f;
    }

    private void SetCardFrontFades(float fadeVal)
    {
        foreach (var cardInit in cardInits)
        {
            cardInit.SetCardFrontFade(fadeVal, defaultCardShader);
        }
    }

    public Texture2D GetCardBack()
    {
        if (cardBack != null)
            return cardBack;

        return defaultCardBack;
    }

    /// <summary>
    /// Returns the custom front only when the preference allows it and one has been set; otherwise
    /// it returns the default, which may be null.
    /// </summary>
    public Texture2D GetCardFront()
    {
        if( SYNETORPrefsManager.GetCustomCardSkin() && cardFront != null )
            return cardFront;

        return defaultCardFront;
    }

    public void SetDefaultLogo( Texture2D logoSkin )
    {
        defaultLogo = logoSkin;
    }

    public Texture2D GetLogo()
    {
        if( logo != null )
            return logo;

        return defaultLogo;
    }

    /// <summary>
    /// Each running fade advances by deltaTime / crossfadeTime, clamped to 1. For example, with
    /// crossfadeTime 0.5 at 60 fps each frame adds about 0.033, so a fade lasts about 30 frames.
    /// The clamp lets the == 1.0f checks match exactly.
    /// </summary>
    public void Update()
    {
        if (floorFade >= 0.0f)
        {
            floorFade = Mathf.Min(floorFade + Time.deltaTime / crossfadeTime, 1.0f);
            floorRenderer.material.SetFloat("_LayerFade", crossfadeCurve.Evaluate(floorFade));
            // At the end the layer texture becomes _MainTex and _LayerFade returns to 0 before the
            // default shader is restored, so the surface keeps showing the new skin.
            if (floorFade == 1.0f)
            {
                floorRenderer.material.SetTexture(
                    "_MainTex",
                    floorRenderer.material.GetTexture("_LayerTex")
                );
                floorRenderer.material.SetFloat("_LayerFade", 0.0f);
                floorRenderer.material.shader = defaultFloorShader;
                floorFade = -1.0f;
            }
        }

        if (tableFade >= 0.0f)
        {
            tableFade = Mathf.Min(tableFade + Time.deltaTime / crossfadeTime, 1.0f);
            tableRenderer.material.SetFloat("_LayerFade", crossfadeCurve.Evaluate(tableFade));
            if (tableFade == 1.0f)
            {
                tableRenderer.material.SetTexture(
                    "_MainTex",
                    tableRenderer.material.GetTexture("_LayerTex")
                );
                tableRenderer.material.SetFloat("_LayerFade", 0.0f);
                tableRenderer.material.shader = defaultTableShader;
                tableFade = -1.0f;
            }
        }

        // For cards, reaching 1 only marks the fade idle. The last value each card receives is the
        // curve evaluated at 1, and any shader change at that point is left to CardFrontInit.
        if( cardBackFade >= 0.0f )
        {
            cardBackFade = Mathf.Min( cardBackFade + Time.deltaTime / crossfadeTime, 1.0f );
            SetCardBackFades( crossfadeCurve.Evaluate( cardBackFade ) );
            if( cardBackFade == 1.0f )
            {
                cardBackFade = -1.0f;
            }
        }

        if (cardFrontFade >= 0.0f)
        {
            cardFrontFade = Mathf.Min(cardFrontFade + Time.deltaTime / crossfadeTime, 1.0f);
            SetCardFrontFades(crossfadeCurve.Evaluate(cardFrontFade));
            if (cardFrontFade == 1.0f)
            {
                cardFrontFade = -1.0f;
            }
        }
    }
}
