/*
 * Shows the achievements screen as pages of four slots, each slot drawing one entry of
 * achievementsOrderedList with its title, description text, icon and background chosen by whether
 * the game world reports that achievement's event as happened. Initialize must run first, since it
 * finds the game world manager, the text manager and every slot, page-indicator and button object
 * by name. SetPage fills the four slots through SetSlot and GetAchievementIcon, hands the
 * neighbouring page numbers to the two page-button components, rewires button navigation,
 * highlights the current page indicator and moves focus. Adding to or removing from the HUD
 * manager loads or unloads the text pack and the screen's child elements.
 */
using UnityEngine;

public class VD_HudAchievementsManager : VD_HudElement 
{
	/// <summary>
	/// Looked up in Initialize; SetSlot asks it whether an achievement's event has happened, so
	/// SetSlot throws a null reference if it is called before Initialize.
	/// </summary>
	VD_GameWorldManager gameWorldManager = null;
	/// <summary>
	/// Looked up in Initialize and used only to load and unload the achievements text pack.
	/// </summary>
	VD_TextManager textManager = null;
	
	/// <summary>
	/// Per-slot background meshes: SetSlot uses the unlocked one when the achievement's event has
	/// happened, otherwise the locked one.
	/// </summary>
	public Mesh lockedAchievementBackground = null;
	public Mesh unLockedAchievementBackground = null;
	
	/// <summary>
	/// Page indicator meshes: SetPage gives all six indicators unselectedPage, then gives
	/// selectedPage to the one matching the shown page.
	/// </summary>
	public Mesh selectedPage = null;
	public Mesh unselectedPage = null;
	
	/// <summary>
	/// Achievements in display order. Page p shows entries (p-1)*4 through (p-1)*4+3, so page 6
	/// reads indices 20 to 23, and showing all six pages needs at least 24 entries.
	/// </summary>
	public Achievements[] achievementsOrderedList = null;
	
	/// <summary>
	/// Icons shown while the matching achievement is locked; GetAchievementIcon pairs each one with
	/// the unlocked_ field that has the same suffix.
	/// </summary>
	public Mesh locked_CHAPTER_1_NORMAL=null;
	public Mesh locked_CHAPTER_2_NORMAL=null;
	public Mesh locked_CHAPTER_3_NORMAL=null;
	public Mesh locked_CHAPTER_4_NORMAL=null;
	public Mesh locked_CHAPTER_5_NORMAL=null;
	public Mesh locked_CHAPTER_1_VOID=null;
	public Mesh locked_CHAPTER_2_VOID=null;
	public Mesh locked_CHAPTER_3_VOID=null;
	public Mesh locked_CHAPTER_4_VOID=null;
	public Mesh locked_CHAPTER_5_VOID=null;
	public Mesh locked_BEAT_STORY=null;
	public Mesh locked_BEAT_VOID=null;
	public Mesh locked_EASTER_EGG=null;
	public Mesh locked_SECRET_LANGUAGE=null;
	public Mesh locked_MASTER_OF_COLORS=null;
	public Mesh locked_VOID_IS_HARD=null;
	public Mesh locked_SNAIL_SLAYER=null;
	public Mesh locked_DEATH_BRINGER=null;
	public Mesh locked_REBOUND_KING=null;
	public Mesh locked_AGAINST_THE_CURRENT=null;
	public Mesh locked_CAROM_SHOT=null;
	public Mesh locked_FEED_ME_SEYMOUR=null;
	public Mesh locked_YOU_ARE_BORN=null;
	public Mesh locked_PACIFIST=null;
	
	/// <summary>
	/// Icons shown once the matching achievement's event has happened, picked by
	/// GetAchievementIcon.
	/// </summary>
	public Mesh unlocked_CHAPTER_1_NORMAL=null;
	public Mesh unlocked_CHAPTER_2_NORMAL=null;
	public Mesh unlocked_CHAPTER_3_NORMAL=null;
	public Mesh unlocked_CHAPTER_4_NORMAL=null;
	public Mesh unlocked_CHAPTER_5_NORMAL=null;
	public Mesh unlocked_CHAPTER_1_VOID=null;
	public Mesh unlocked_CHAPTER_2_VOID=null;
	public Mesh unlocked_CHAPTER_3_VOID=null;
	public Mesh unlocked_CHAPTER_4_VOID=null;
	public Mesh unlocked_CHAPTER_5_VOID=null;
	public Mesh unlocked_BEAT_STORY=null;
	public Mesh unlocked_BEAT_VOID=null;
	public Mesh unlocked_EASTER_EGG=null;
	public Mesh unlocked_SECRET_LANGUAGE=null;
	public Mesh unlocked_MASTER_OF_COLORS=null;
	public Mesh unlocked_VOID_IS_HARD=null;
	public Mesh unlocked_SNAIL_SLAYER=null;
	public Mesh unlocked_DEATH_BRINGER=null;
	public Mesh unlocked_REBOUND_KING=null;
	public Mesh unlocked_AGAINST_THE_CURRENT=null;
	public Mesh unlocked_CAROM_SHOT=null;
	public Mesh unlocked_FEED_ME_SEYMOUR=null;
	public Mesh unlocked_YOU_ARE_BORN=null;
	public Mesh unlocked_PACIFIST=null;
	
	/// <summary>
	/// Per-slot scene components, filled in Initialize from objects named
	/// AchievementSlotN_Background, _Icon, _Tick, _Text and _Title, with N from 1 to 4.
	/// </summary>
	private MeshFilter slot1Background = null;
	private MeshFilter slot2Background = null;
	private MeshFilter slot3Background = null;
	private MeshFilter slot4Background = null;
	
	private MeshFilter slot1Icon = null;
	private MeshFilter slot2Icon = null;
	private MeshFilter slot3Icon = null;
	private MeshFilter slot4Icon = null;
	
	private MeshFilter slot1Tick = null;
	private MeshFilter slot2Tick = null;
	private MeshFilter slot3Tick = null;
	private MeshFilter slot4Tick = null;
	
	private VD_HudText slot1Text = null;
	private VD_HudText slot2Text = null;
	private VD_HudText slot3Text = null;
	private VD_HudText slot4Text = null;
	
	private VD_HudText slot1Title = null;
	private VD_HudText slot2Title = null;
	private VD_HudText slot3Title = null;
	private VD_HudText slot4Title = null;
	
	/// <summary>
	/// Page indicator filters found on the objects Page1 to Page6; SetPage swaps their meshes to
	/// highlight the shown page.
	/// </summary>
	private MeshFilter Page1 = null;
	private MeshFilter Page2 = null;
	private MeshFilter Page3 = null;
	private MeshFilter Page4 = null;
	private MeshFilter Page5 = null;
	private MeshFilter Page6 = null;
	
	/// <summary>
	/// Page buttons; SetPage sets their pageToSet to one above and one below the shown page.
	/// </summary>
	private VD_HudAchievementsChangePage nextPage = null;
	private VD_HudAchievementsChangePage previousPage = null;
	/// <summary>
	/// Last page passed to SetPage, 0 until the first call; SetPage compares it with the new page
	/// to decide which button gets focus.
	/// </summary>
	private int currentPage = 0;
	
	/// <summary>
	/// Caches scene references once. GameObject.Find returns only active objects, so every named
	/// object must exist and be active when this runs; a missing one makes the GetComponent call
	/// that follows it throw.
	/// </summary>
	public override void Initialize ()
	{
		base.Initialize ();
		gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager))as VD_GameWorldManager;
		textManager = FindObjectOfType(typeof(VD_TextManager))as VD_TextManager;
		
		slot1Background = GameObject.Find("AchievementSlot1_Background").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot2Background = GameObject.Find("AchievementSlot2_Background").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot3Background = GameObject.Find("AchievementSlot3_Background").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot4Background = GameObject.Find("AchievementSlot4_Background").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot1Icon = GameObject.Find("AchievementSlot1_Icon").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot2Icon = GameObject.Find("AchievementSlot2_Icon").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot3Icon = GameObject.Find("AchievementSlot3_Icon").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot4Icon = GameObject.Find("AchievementSlot4_Icon").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot1Tick = GameObject.Find("AchievementSlot1_Tick").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot2Tick = GameObject.Find("AchievementSlot2_Tick").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot3Tick = GameObject.Find("AchievementSlot3_Tick").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot4Tick = GameObject.Find("AchievementSlot4_Tick").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot1Text = GameObject.Find("AchievementSlot1_Text").GetComponent(typeof(VD_HudText)) as VD_HudText;
		slot2Text = GameObject.Find("AchievementSlot2_Text").GetComponent(typeof(VD_HudText)) as VD_HudText;
		slot3Text = GameObject.Find("AchievementSlot3_Text").GetComponent(typeof(VD_HudText)) as VD_HudText;
		slot4Text = GameObject.Find("AchievementSlot4_Text").GetComponent(typeof(VD_HudText)) as VD_HudText;
		slot1Title = GameObject.Find("AchievementSlot1_Title").GetComponent(typeof(VD_HudText)) as VD_HudText;
		slot2Title = GameObject.Find("AchievementSlot2_Title").GetComponent(typeof(VD_HudText)) as VD_HudText;
		slot3Title = GameObject.Find("AchievementSlot3_Title").GetComponent(typeof(VD_HudText)) as VD_HudText;
		slot4Title = GameObject.Find("AchievementSlot4_Title").GetComponent(typeof(VD_HudText)) as VD_HudText;
		Page1 = GameObject.Find("Page1").GetComponent(typeof(MeshFilter)) as MeshFilter;
		Page2 = GameObject.Find("Page2").GetComponent(typeof(MeshFilter)) as MeshFilter;
		Page3 = GameObject.Find("Page3").GetComponent(typeof(MeshFilter)) as MeshFilter;
		Page4 = GameObject.Find("Page4").GetComponent(typeof(MeshFilter)) as MeshFilter;
		Page5 = GameObject.Find("Page5").GetComponent(typeof(MeshFilter)) as MeshFilter;
		Page6 = GameObject.Find("Page6").GetComponent(typeof(MeshFilter)) as MeshFilter;
		
		nextPage = GameObject.Find("NextPageButton").GetComponent(typeof(VD_HudAchievementsChangePage)) as VD_HudAchievementsChangePage;
		previousPage = GameObject.Find("PreviousPageButton").GetComponent(typeof(VD_HudAchievementsChangePage)) as VD_HudAchievementsChangePage;
	}
	
	/// <summary>
	/// Each reset returns the screen to page 1, which also refreshes every slot from the current
	/// event state.
	/// </summary>
	public override void Reset ()
	{
		base.Reset ();
		SetPage(1);
	}
	
	/// <summary>
	/// Fills one of the four visible slots with an achievement. The unlock flag comes from mapping
	/// the achievement to a game event and asking the game world whether that event happened. The
	/// flag picks the icon and the background, and is passed to SetSelected on both text fields.
	/// Slot numbers outside 1 to 4 fall to the default case and change nothing.
	/// </summary>
	void SetSlot (int slot, Achievements achievement)
	{
		bool eventHappened = gameWorldManager.EventHappened(gameWorldManager.AchievementToEvent(achievement));	
		
		// Text IDs come from the enum name: for PACIFIST the title ID is PACIFIST and the
		// description ID is PACIFIST_text.
		string titleString = achievement.ToString();
		string desString = achievement.ToString();
		
		string textString = achievement.ToString()+"_text";
		
		Mesh currentIcon = GetAchievementIcon(achievement,eventHappened);
		Mesh currentBackground = null;
		
		if (eventHappened)
			currentBackground = unLockedAchievementBackground;
		else
			currentBackground = lockedAchievementBackground;
		
		// Each case writes the same values to a different slot's components; the tick renderer is
		// turned off whether or not the achievement is unlocked.
		switch (slot)
		{
		case 1:
			slot1Text.textID = textString;
			slot1Text.UpdateText();
			slot1Text.SetSelected(eventHappened);
			slot1Title.textID = desString;
			slot1Title.UpdateText();
			slot1Title.SetSelected(eventHappened);
			slot1Icon.sharedMesh = currentIcon;
			slot1Background.sharedMesh = currentBackground;
			slot1Tick.renderer.enabled = false;
			break;
		case 2:
			slot2Text.textID = textString;
			slot2Text.UpdateText();
			slot2Text.SetSelected(eventHappened);
			slot2Title.textID = desString;
			slot2Title.UpdateText();
			slot2Title.SetSelected(eventHappened);
			slot2Icon.sharedMesh = currentIcon;
			slot2Background.sharedMesh = currentBackground;
			slot2Tick.renderer.enabled = false;
			break;
		case 3:
			slot3Text.textID = textString;
			slot3Text.UpdateText();
			slot3Text.SetSelected(eventHappened);
			slot3Title.textID = desString;
			slot3Title.UpdateText();
			slot3Title.SetSelected(eventHappened);
			slot3Icon.sharedMesh = currentIcon;
			slot3Background.sharedMesh = currentBackground;
			slot3Tick.renderer.enabled = false;
			break;
		case 4:
			slot4Text.textID = textString;
			slot4Text.UpdateText();
			slot4Text.SetSelected(eventHappened);
			slot4Title.textID = desString;
			slot4Title.UpdateText();
			slot4Title.SetSelected(eventHappened);
			slot4Icon.sharedMesh = currentIcon;
			slot4Background.sharedMesh = currentBackground;
			slot4Tick.renderer.enabled = false;
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Shows the given page, from 1 to 6. The steps run in this order: fill the four slots, point
	/// the page buttons at the neighbouring pages, make sure both buttons are registered and
	/// linked, adjust the links at either end, highlight the indicator, then move focus. A page of
	/// 0 or lower makes the first index negative and throws. So does a page whose last index lies
	/// beyond the end of the list.
	/// </summary>
	public void SetPage(int page)
	{	
		SetSlot(1,achievementsOrderedList[(page-1)*4 + 0]);
		SetSlot(2,achievementsOrderedList[(page-1)*4 + 1]);
		SetSlot(3,achievementsOrderedList[(page-1)*4 + 2]);
		SetSlot(4,achievementsOrderedList[(page-1)*4 + 3]);
		
		// On page 1 the previous button and on page 6 the next button are removed from the HUD
		// manager below, so the values 0 and 7 set here stay on buttons that are not registered.
		nextPage.pageToSet = page+1;
		previousPage.pageToSet = page-1;
		
		// Both buttons are re-added here because an earlier call on page 1 or 6 removed one of
		// them. Checking HasHudElement first avoids adding a button that is already registered.
		if (!hudManager.HasHudElement("PreviousPageButton"))
			hudManager.AddHudElement("PreviousPageButton");
		if (!hudManager.HasHudElement("NextPageButton"))
			hudManager.AddHudElement("NextPageButton");
		
		// Default navigation for the middle pages: the two buttons point at each other, and the
		// back button's left and up links lead to the next button. The switch below overrides
		// these links at either end.
		hudManager.GetHudElement("NextPageButton").mLeftHudElement = hudManager.GetHudElement("PreviousPageButton");
		hudManager.GetHudElement("PreviousPageButton").mRightHudElement = hudManager.GetHudElement("NextPageButton");
		
		hudManager.GetHudElement("AchievementsBackToMainMenu").mLeftHudElement = hudManager.GetHudElement("NextPageButton");
		hudManager.GetHudElement("AchievementsBackToMainMenu").mUpHudElement = hudManager.GetHudElement("NextPageButton");
		
		// Every indicator is cleared first so only the one set in the switch is highlighted; a
		// page outside 1 to 6 leaves all six unselected.
		Page1.mesh = unselectedPage;
		Page2.mesh = unselectedPage;
		Page3.mesh = unselectedPage;
		Page4.mesh = unselectedPage;
		Page5.mesh = unselectedPage;
		Page6.mesh = unselectedPage;
		
		switch (page)
		{
		// First page: the previous button is removed, and the next button's left link is cleared
		// so navigation does not lead to the removed element.
		case 1:
			hudManager.RemoveHudElement("PreviousPageButton");
			hudManager.GetHudElement("NextPageButton").mLeftHudElement = null;
			Page1.mesh = selectedPage;
			break;
		case 2:
			Page2.mesh = selectedPage;
			break;
		case 3:
			Page3.mesh = selectedPage;
			break;
		case 4:
			Page4.mesh = selectedPage;
			break;
		case 5:
			Page5.mesh = selectedPage;
			break;
		// Last page: the previous button's right link and the back button's left and up links now
		// connect those two buttons, bypassing the next button removed just after.
		case 6:
			Page6.mesh = selectedPage;
			hudManager.GetHudElement("PreviousPageButton").mRightHudElement = hudManager.GetHudElement("AchievementsBackToMainMenu");
			hudManager.GetHudElement("AchievementsBackToMainMenu").mLeftHudElement = hudManager.GetHudElement("PreviousPageButton");
			hudManager.GetHudElement("AchievementsBackToMainMenu").mUpHudElement = hudManager.GetHudElement("PreviousPageButton");
			hudManager.RemoveHudElement("NextPageButton");
			break;
		default:
			break;
		}
		
		
		// Focus follows the direction of travel. Going forward, or landing on page 1, focuses the
		// next button; going back, or landing on page 6, focuses the previous button. For example,
		// going from page 2 to 3 focuses next, and going from 4 to 3 focuses previous. Page 1
		// never focuses previous and page 6 never focuses next, since those buttons were just
		// removed. Repeating the current middle page changes no focus.
		if (page != 6)
		{
			if (currentPage<page || page == 1)
				hudManager.SetFocus("NextPageButton");
		}
		if (page != 1)
		{
			if (currentPage>page || page == 6)
				hudManager.SetFocus("PreviousPageButton");
		}
		// This is set only after the focus checks, so they compare against the page shown before
		// this call.
		currentPage = page;
		
	}
	
	/// <summary>
	/// Loads the achievements text pack, then registers the six page indicators, both page buttons
	/// and all twenty slot elements with the HUD manager. OnRemovedFromHudManager undoes each step
	/// using the same names.
	/// </summary>
	public override void OnAddedToHudManager()
	{
		base.OnAddedToHudManager();
		
		textManager.LoadTextPack("achievements");
		
		hudManager.AddHudElement("Page6");
		hudManager.AddHudElement("Page1");
		hudManager.AddHudElement("Page2");
		hudManager.AddHudElement("Page3");
		hudManager.AddHudElement("Page4");
		hudManager.AddHudElement("Page5");
		hudManager.AddHudElement("PreviousPageButton");
		hudManager.AddHudElement("NextPageButton");
		hudManager.AddHudElement("AchievementSlot1_Background");
		hudManager.AddHudElement("AchievementSlot1_Title");
		hudManager.AddHudElement("AchievementSlot1_Tick");
		hudManager.AddHudElement("AchievementSlot1_Text");
		hudManager.AddHudElement("AchievementSlot1_Icon");
		hudManager.AddHudElement("AchievementSlot2_Background");
		hudManager.AddHudElement("AchievementSlot2_Title");
		hudManager.AddHudElement("AchievementSlot2_Tick");
		hudManager.AddHudElement("AchievementSlot2_Text");
		hudManager.AddHudElement("AchievementSlot2_Icon");
		hudManager.AddHudElement("AchievementSlot3_Background");
		hudManager.AddHudElement("AchievementSlot3_Title");
		hudManager.AddHudElement("AchievementSlot3_Tick");
		hudManager.AddHudElement("AchievementSlot3_Text");
		hudManager.AddHudElement("AchievementSlot3_Icon");
		hudManager.AddHudElement("AchievementSlot4_Background");
		hudManager.AddHudElement("AchievementSlot4_Title");
		hudManager.AddHudElement("AchievementSlot4_Tick");
		hudManager.AddHudElement("AchievementSlot4_Text");
		hudManager.AddHudElement("AchievementSlot4_Icon");
	}
	
	/// <summary>
	/// Mirror of OnAddedToHudManager: unloads the same text pack and removes every element it
	/// added.
	/// </summary>
	public override void OnRemovedFromHudManager()
	{
		base.OnRemovedFromHudManager();
		textManager.UnLoadTextPack("achievements");
		
		hudManager.RemoveHudElement("Page6");
		hudManager.RemoveHudElement("Page1");
		hudManager.RemoveHudElement("Page2");
		hudManager.RemoveHudElement("Page3");
		hudManager.RemoveHudElement("Page4");
		hudManager.RemoveHudElement("Page5");
		hudManager.RemoveHudElement("PreviousPageButton");
		hudManager.RemoveHudElement("NextPageButton");
		hudManager.RemoveHudElement("AchievementSlot1_Background");
		hudManager.RemoveHudElement("AchievementSlot1_Title");
		hudManager.RemoveHudElement("AchievementSlot1_Tick");
		hudManager.RemoveHudElement("AchievementSlot1_Text");
		hudManager.RemoveHudElement("AchievementSlot1_Icon");
		hudManager.RemoveHudElement("AchievementSlot2_Background");
		hudManager.RemoveHudElement("AchievementSlot2_Title");
		hudManager.RemoveHudElement("AchievementSlot2_Tick");
		hudManager.RemoveHudElement("AchievementSlot2_Text");
		hudManager.RemoveHudElement("AchievementSlot2_Icon");
		hudManager.RemoveHudElement("AchievementSlot3_Background");
		hudManager.RemoveHudElement("AchievementSlot3_Title");
		hudManager.RemoveHudElement("AchievementSlot3_Tick");
		hudManager.RemoveHudElement("AchievementSlot3_Text");
		hudManager.RemoveHudElement("AchievementSlot3_Icon");
		hudManager.RemoveHudElement("AchievementSlot4_Background");
		hudManager.RemoveHudElement("AchievementSlot4_Title");
		hudManager.RemoveHudElement("AchievementSlot4_Tick");
		hudManager.RemoveHudElement("AchievementSlot4_Text");
		hudManager.RemoveHudElement("AchievementSlot4_Icon");
	}
	
	/// <summary>
	/// Returns the unlocked or the locked icon depending on eventHappened. An enum value with no
	/// case here returns null, which leaves that slot's icon filter with no mesh.
	/// </summary>
	private Mesh GetAchievementIcon(Achievements achievement, bool eventHappened)
	{
		switch (achievement)
		{
		case Achievements.CHAPTER_1_NORMAL:
			if (eventHappened)
				return unlocked_CHAPTER_1_NORMAL;
			return locked_CHAPTER_1_NORMAL;
		case Achievements.CHAPTER_2_NORMAL:
			if (eventHappened)
				return unlocked_CHAPTER_2_NORMAL;
			return locked_CHAPTER_2_NORMAL;
		case Achievements.CHAPTER_3_NORMAL:
			if (eventHappened)
				return unlocked_CHAPTER_3_NORMAL;
			return locked_CHAPTER_3_NORMAL;
		case Achievements.CHAPTER_4_NORMAL:
			if (eventHappened)
				return unlocked_CHAPTER_4_NORMAL;
			return locked_CHAPTER_4_NORMAL;
		case Achievements.CHAPTER_5_NORMAL:
			if (eventHappened)
				return unlocked_CHAPTER_5_NORMAL;
			return locked_CHAPTER_5_NORMAL;
		case Achievements.CHAPTER_1_VOID:
			if (eventHappened)
				return unlocked_CHAPTER_1_VOID;
			return locked_CHAPTER_1_VOID;
		case Achievements.CHAPTER_2_VOID:
			if (eventHappened)
				return unlocked_CHAPTER_2_VOID;
			return locked_CHAPTER_2_VOID;
		case Achievements.CHAPTER_3_VOID:
			if (eventHappened)
				return unlocked_CHAPTER_3_VOID;
			return locked_CHAPTER_3_VOID;
		case Achievements.CHAPTER_4_VOID:
			if (eventHappened)
				return unlocked_CHAPTER_4_VOID;
			return locked_CHAPTER_4_VOID;
		case Achievements.CHAPTER_5_VOID:
			if (eventHappened)
				return unlocked_CHAPTER_5_VOID;
			return locked_CHAPTER_5_VOID;
		case Achievements.BEAT_STORY:
			if (eventHappened)
				return unlocked_BEAT_STORY;
			return locked_BEAT_STORY;
		case Achievements.BEAT_VOID:
			if (eventHappened)
				return unlocked_BEAT_VOID;
			return locked_BEAT_VOID;
		case Achievements.EASTER_EGG:
			if (eventHappened)
				return unlocked_EASTER_EGG;
			return locked_EASTER_EGG;
		case Achievements.SECRET_LANGUAGE:
			if (eventHappened)
				return unlocked_SECRET_LANGUAGE;
			return locked_SECRET_LANGUAGE;
		case Achievements.MASTER_OF_COLORS:
			if (eventHappened)
				return unlocked_MASTER_OF_COLORS;
			return locked_MASTER_OF_COLORS;
		case Achievements.VOID_IS_HARD:
			if (eventHappened)
				return unlocked_VOID_IS_HARD;
			return locked_VOID_IS_HARD;
		case Achievements.SNAIL_SLAYER:
			if (eventHappened)
				return unlocked_SNAIL_SLAYER;
			return locked_SNAIL_SLAYER;
		case Achievements.DEATH_BRINGER:
			if (eventHappened)
				return unlocked_DEATH_BRINGER;
			return locked_DEATH_BRINGER;
		case Achievements.REBOUND_KING:
			if (eventHappened)
				return unlocked_REBOUND_KING;
			return locked_REBOUND_KING;
		case Achievements.AGAINST_THE_CURRENT:
			if (eventHappened)
				return unlocked_AGAINST_THE_CURRENT;
			return locked_AGAINST_THE_CURRENT;
		case Achievements.CAROM_SHOT:
			if (eventHappened)
				return unlocked_CAROM_SHOT;
			return locked_CAROM_SHOT;
		case Achievements.FEED_ME_SEYMOUR:
			if (eventHappened)
				return unlocked_FEED_ME_SEYMOUR;
			return locked_FEED_ME_SEYMOUR;
		case Achievements.YOU_ARE_BORN:
			if (eventHappened)
				return unlocked_YOU_ARE_BORN;
			return locked_YOU_ARE_BORN;
		case Achievements.PACIFIST:
			if (eventHappened)
				return unlocked_PACIFIST;
			return locked_PACIFIST;
		default:
			return null;
		}
	}
	
}
