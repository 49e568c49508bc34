/// <summary>
/// The camera's field-of-view move; AIContext shows the result only once it is Finish. Nothing is
/// rendered here, so there is no move to wait for and it is always finished.
/// </summary>
public static class CameraFieldOfViewManager
{
	public static bool Finish = true;
}
