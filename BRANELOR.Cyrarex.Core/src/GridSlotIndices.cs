namespace BRANELOR.Cyrarex.Core
{
	/// <summary>
	/// indices of the slots of a grid item
	/// </summary>
	public struct GridSlotIndices
	{
		/// <summary>
		/// column slot index
		/// </summary>
		public const int ColumnIndex = 0;

		/// <summary>
		/// row slot index
		/// </summary>
		public const int RowIndex = 1;

		/// <summary>
		/// cell value slot index
		/// </summary>
		public const int CellValueIndex = 2;

		/// <summary>
		/// block number slot index
		/// </summary>
		public const int BlockNumberIndex = 3;

		/// <summary>
		/// reference slot index
		/// </summary>
		public const int ReferenceIndex = 4;
	}
}
