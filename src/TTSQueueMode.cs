using UnityEngine;

public enum TTSQueueMode
{
	/// <summary>
	/// Drops pending speech so this request replaces it.
	/// </summary>
	Flush,
	/// <summary>
	/// Queues this request after speech already waiting.
	/// </summary>
	Add
}
