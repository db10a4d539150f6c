using System.Collections.Generic;

/// <summary>
/// Loads the images a tutorial page shows, chosen by the tutorial part it belongs to.
/// </summary>
public class TutorialCommonPretask : ConnectionTask
{
	private string part;

	/// <summary>
	/// part names the tutorial part, e.g. "first_unit" for the unit detail explanation.
	/// </summary>
	public TutorialCommonPretask(string part)
	{
		this.part = part;
	}

	/// <summary>
	/// A tutorial step (TutorialManager.step), e.g. 4 for the name input.
	/// </summary>
	public TutorialCommonPretask(int step) : this("step" + step)
	{
	}

	public override void OnStartConnection()
	{
		var atlas = new List<string> { "tutorial_parts.png" };
		var fullImages = new List<string>();
		switch (part) {
			case "first_unit":
				// The cleric who explains the unit detail page.
				atlas.Add("tutorial_unit_detail_basic_parts.png");
				fullImages.Add("0781.png");
				break;
			case "step4":
				// The hero shown while the player enters a name.
				fullImages.Add("50001.png");
				break;
		}
		AddTextureList("atlas", atlas, true);
		AddTextureList("unit/full", fullImages, false);
	}
}
