/// <summary>
/// Lists the robot's sounds, repopulating when the robot reports them and starting a request and a
/// random-sounds coroutine on Awake. Removing an element deletes the sound whose id is the
/// component index plus one.
/// </summary>
public class SoundsContainer : ElementContainer
{
	private void Awake()
	{
		RoboInterface.SoundsEvent += RefreshElements;
		RoboInterface.RequestSounds();
		StartCoroutine(RoboInterface.RandomSounds());
	}

	private void OnDestroy()
	{
		RoboInterface.SoundsEvent -= RefreshElements;
	}

	public override void ElementRemoved(ComponentCreator creator)
	{
		RoboInterface.DeleteSound((byte) (creator.componentIndex + 1));
	}
}
