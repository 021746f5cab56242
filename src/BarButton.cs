/// <summary>
/// A button of the 3D bar: interactable is the opposite of disabled
/// </summary>
public class BarButton : TableButton {
	public bool interactable {
		get {
			return !disabled;
		}
		set {
			disabled = !value;
		}
	}
}
