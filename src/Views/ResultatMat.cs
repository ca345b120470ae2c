namespace EvraBex.Views;

/// <summary>
/// The course results page of menu mode 1: the same page as ResultatMatV2.
/// </summary>
public class ResultatMat : ResultatMatV2
{
}
