/// <summary>
/// An enemy that catches Bob and fails the level after its delay.
/// </summary>
public interface ILevelEnemy
{
	float getDelayForLevelFail();
	void setDelayForLevelFail(float value);
}
