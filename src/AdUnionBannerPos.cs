/// <summary>
/// Integer banner position codes: nine placements on a three-by-three grid (0 to 8) plus a none
/// value (9). The private constructor prevents instances.
/// </summary>
public sealed class AdUnionBannerPos
{
	public const int POS_MIDDLE_MIDDLE = 0;
	public const int POS_LEFT_TOP= 1;
	public const int POS_RIGHT_TOP= 2;
	public const int POS_LEFT_MIDDLE= 3;
	public const int POS_RIGHT_MIDDLE= 4;
	public const int POS_LEFT_BOTTOM= 5;
	public const int POS_RIGHT_BOTTOM = 6;
	public const int POS_MIDDLE_TOP = 7;
	public const int POS_MIDDLE_BOTTOM = 8;
	public const int POS_NONE_NONE = 9;

	private  AdUnionBannerPos() { }

}
