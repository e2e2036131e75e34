/*
 * Shows an unlocked achievement's title on the AssociatedText child for timeShowing seconds.
 * SetAchievement fills the text and starts the countdown, Update counts it down each frame and
 * hides the pop-up at zero, and Show and Hide switch the text renderer on and off together with
 * the base element.
 */
using UnityEngine;

// Pop-up (HudAchievement) that shows for a while the title of an achievement that has just been unlocked
public class VD_HudAchievementUnlocked : VD_HudElementTextured
{
	public float timeShowing = 4.0f;
	
	private VD_TextManager textManager = null;
	private TextMesh textMesh = null;
	private float currentTimeShowing = 0.0f;
	
	public override void Initialize ()
	{
		textManager = FindObjectOfType(typeof(VD_TextManager)) as VD_TextManager;
		textMesh = transform.FindChild("AssociatedText").GetComponent(typeof(TextMesh)) as TextMesh;
		textMesh.renderer.enabled = false;
		base.Initialize ();
	}
	
	public override void Reset ()
	{
		base.Reset ();
		
		// Only visible while an achievement is being shown
		if (currentTimeShowing <= 0.0f)
			Hide();
	}
	
	public void SetAchievement (Achievements achievement)
	{
		textManager.LoadTextPack("achievements");
		VD_Text title = textManager.GetText("achievements", achievement.ToString());
		textManager.UnLoadTextPack("achievements");
		
		textMesh.font = textManager.GetSelectedLanguageFont();
		textMesh.renderer.material = textManager.GetSelectedLanguageFontMaterial();
		
		// A title missing from the text pack shows a fixed placeholder instead of the previous
		// title.
		if (title != null)
			textMesh.text = title.GetText();
		else
			textMesh.text = "ERROR";
		
		// Restarts the countdown, so an achievement shown while another is still up gets the full
		// timeShowing.
		currentTimeShowing = timeShowing;
		Show();
	}
	
	public override void Update ()
	{
		if (currentTimeShowing > 0.0f)
		{
			currentTimeShowing -= Time.deltaTime;
			if (currentTimeShowing <= 0.0f)
				Hide();
		}
	}
	
	public override void Show ()
	{
		textMesh.renderer.enabled = true;
		base.Show ();
	}
	
	public override void Hide ()
	{
		textMesh.renderer.enabled = false;
		base.Hide ();
	}
}
