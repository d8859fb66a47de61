/*
 * Cloak that, after a prewarm delay, makes every listed character owned by the same player id
 * invisible. For each, it flags the SearchableCharacter, hides the health slider and networked
 * force field, and swaps the materials. Deactivating the object, whether by the timer or any other
 * way, undoes all of this through OnDisable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InvisibilityField : MonoBehaviour
{
    public Material invisibleMaterial;
    public float totalLifeTime = 5f;
    public float prewarmTime = 0.5f;

    MaterialManager mm;
    ComponentFinder cf;
    CharacterStats cs;
    HealthSlider hs;
    Transform forceFieldTransform;
    SearchableCharacter searchableCharacter;
    ForceFieldNetworked forceField;

    List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>();

    float lifetime;
    int myPlayerId;

    /// <summary>
    /// cs comes from the root object and supplies the owner's player id on each enable; mm is later
    /// reused for each cloaked character's manager.
    /// </summary>
    void Awake()
    {
        mm = transform.root.GetComponent<MaterialManager>();
        cs = mm.GetComponent<CharacterStats>();
    }

    void OnEnable()
    {
        // The id is read on each enable, before the cloak, so a pooled field uses its current owner.
        myPlayerId = cs.MySearchableCharacter.scPlayerId;
        StartCoroutine(ForceFieldLifetime());
    }

    protected IEnumerator ForceFieldLifetime()
    {
        lifetime = 0;

        while (lifetime < prewarmTime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }
        /// CloakingPrewarmed ///
        SetInvisibility(true);

        lifetime = 0;

        // The cloak lasts totalLifeTime minus prewarmTime after the prewarm, so the whole run
        // takes about totalLifeTime.
        while (lifetime < totalLifeTime - prewarmTime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        /// ForceField lifetime ended ////
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Matching is by player id rather than by this object, so every character sharing that id is
    /// affected.
    /// </summary>
    void SetInvisibility(bool isInvisible)
    {
        searchableCharacters = CharacterStats.searhableCharacters;
        
        for (int a = 0; a < searchableCharacters.Count; a++)
        {
            searchableCharacter = searchableCharacters[a];
            if (searchableCharacter.scPlayerId == myPlayerId)
            {
                searchableCharacter.IsInvisible = isInvisible;
                hs = searchableCharacter.GetComponent<CharacterStats>().HealthSlider;
                if (hs != null)
                {
                    hs.SetInvisible(isInvisible);
                }
                cf = searchableCharacter.GetComponent<ComponentFinder>();
                if(cf != null) 
                {
                    forceFieldTransform = cf.ForceField();
                    if (forceFieldTransform != null)
                    {
                        // Only a ForceFieldNetworked is hidden here, and its SetInvisible will not
                        // show a field that is disabled.
                        forceField = forceFieldTransform.GetComponent<ForceFieldNetworked>();
                        if (forceField != null)
                        {
                            forceField.SetInvisible(isInvisible);
                        }
                    }
                }
                // Characters without a MaterialManager still get the flag, slider and force field
                // changes before being skipped.
                mm = searchableCharacter.GetComponent<MaterialManager>();
                if (mm == null)
                {
                    continue;
                }

                if (isInvisible)
                {
                    mm.ChangeMaterials(invisibleMaterial, true);
                }
                else
                {
                    mm.ResetMaterials();
                }
            }
        }    
    }

    /// <summary>
    /// SetInvisibility(false) runs on every disable, including one during the prewarm before
    /// anything was hidden.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();
        SetInvisibility(false);
    }
}
