namespace DG.Tweening {
	public static class DOTweenAnimationExtensions {

		/// <summary>
		/// Checks if this object is of the same type as <see cref="System.Type"/> T, or if it is of a subclass of it.
		/// </summary>
		public static bool IsSameOrSubclassOf<T>( this UnityEngine.Component t )
		{
			// The runtime type is tested, so the result is also true for subclasses and for
			// implemented interfaces, and false for null.
			return t is T;
		}
	}
}
