/*
 * Holds speech lines waiting to be shown, in first-in, first-out order. PopText returns null once
 * nothing is pending.
 */
using System.Collections.Generic;

public class TutorialSpeechQueue
{
	Queue<TutorialSpeechData> m_pendingSpeech = new Queue<TutorialSpeechData>();

	public void QueueText(TutorialSpeechData data)
	{
		m_pendingSpeech.Enqueue(data);
	}

	public TutorialSpeechData PopText()
	{
		if (m_pendingSpeech.Count > 0)
		{
			return m_pendingSpeech.Dequeue();
		}
		return null;
	}
}
