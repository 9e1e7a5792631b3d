/*
 * On Start, enables three material keywords and sets each float property of the same name to 1 or
 * 0 from the matching GameStateService flag (AltHair, AltGlasses, AltCoat). Reading
 * renderer.material gives this renderer its own material instance, so others sharing the original
 * material are unchanged.
 */
using UnityEngine;

public class ColorChangeProgressMap : MonoBehaviour
{
    SpriteRenderer spRend;

    void Start()
    {
        spRend = GetComponent<SpriteRenderer>();
        spRend.material.EnableKeyword("ChangeHairColor");
        spRend.material.EnableKeyword("ChangeGlassesColor");
        spRend.material.EnableKeyword("ChangeCoatColor");
        

        if (GameStateService.Instance.AltHair)
        {
            spRend.material.SetFloat("ChangeHairColor", 1);
        }
        else
        {
            spRend.material.SetFloat("ChangeHairColor", 0);
        }
        if (GameStateService.Instance.AltGlasses)
        {
            spRend.material.SetFloat("ChangeGlassesColor", 1);
        }
        else
        {
            spRend.material.SetFloat("ChangeGlassesColor", 0);
        }
        if (GameStateService.Instance.AltCoat)
        {
            spRend.material.SetFloat("ChangeCoatColor", 1);
        }
        else
        {
            spRend.material.SetFloat("ChangeCoatColor", 0);
        }
    }
}
