/*
 * Turns a list of tutorial data entries into runnable tutorials, one DataTutorial per entry, in
 * the same order as the input.
 */
using System.Collections.Generic;

public static class TutorialFactory
{
	public static List<Tutorial> CreateAll(List<TutorialData> data)
	{
		List<Tutorial> tutorials = new List<Tutorial>();
		for (int i = 0; i < data.Count; i++)
		{
			tutorials.Add(CreateTutorialFromData(data[i]));
		}

		return tutorials;
	}

	static Tutorial CreateTutorialFromData(TutorialData tutorialData)
	{
		return new DataTutorial(tutorialData);
	}
}
