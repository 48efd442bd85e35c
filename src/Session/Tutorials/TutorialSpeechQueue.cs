/// <summary>
/// Plain record naming a speech line's ID, character and face.
/// </summary>
public class TutorialSpeechData
{
	public string ID;
	public string Character;
	public string Face;
}
