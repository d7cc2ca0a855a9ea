/*
 * Fills a debug dropdown with every Skin enum value, preselects the player's current skin, and on
 * UpdateSkin unlocks and equips the chosen skin. Option index i is always the i-th value returned
 * by Enum.GetValues, and UpdateSkin relies on that order to map the dropdown value back to a Skin.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

public class BDebugCharSelectDropdown : MonoBehaviour 
{
    private Dropdown charSelectDropdown;

	#region CustomFunctions
	#endregion

	#region UnityMessages
	void Awake()
	{
        charSelectDropdown = GetComponent<Dropdown>();

        charSelectDropdown.options.Clear();
        IEnumerable<Skin> skinEnumerable = System.Enum.GetValues(typeof(Skin)).Cast<Skin>();

        foreach (Skin skin in skinEnumerable)
        {
            Dropdown.OptionData option = new Dropdown.OptionData(skin.ToString());
            charSelectDropdown.options.Add(option);
        }

        for (int i = 0; i < charSelectDropdown.options.Count; i++)
        {
            // The option is matched by its name string, so the comparison uses the same ToString
            // form that filled the list.
            if (charSelectDropdown.options[i].text.Equals(Player.CurrentSkin.ToString()))
            {
                charSelectDropdown.value = i;
                charSelectDropdown.RefreshShownValue();
            }
        }
	}

	public void UpdateSkin()
	{
	    // This indexes the enum values in the same order Awake used to add the options, so the
	    // selected index maps to the same Skin.
	    Skin skin = System.Enum.GetValues(typeof(Skin)).Cast<Skin>().ElementAt(charSelectDropdown.value);
	    // Unlocking first means the equip call below finds the skin already unlocked.
	    Player.UnlockSkin(skin);
	    Player.EquipSkinIfUnlocked(skin);
	}
	#endregion
}
