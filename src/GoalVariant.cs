using System;

/// <summary>
/// A series of goals of one kind: the i-th of count (i from 1) asks for amountOf(i). It is offered
/// once ApearAfter goals have been made.
/// </summary>
public class GoalVariant
{
    private readonly GoalType _type;
    private readonly bool _inOneDismount;
    private readonly string _additional;
    private readonly int _count;
    private readonly Func<int, int> _amountOf;

    public int Left { get; private set; }
    public int ApearAfter { get; private set; }

    public GoalVariant(GoalType type, bool inOneDismount, string additional, int count, Func<int, int> amountOf, int apearAfter)
    {
        _type = type;
        _inOneDismount = inOneDismount;
        _additional = additional;
        _count = count;
        _amountOf = amountOf;
        Left = count;
        ApearAfter = apearAfter;
    }

    public Goal GetNextGoal(int reward)
    {
        Left--;
        return new Goal(_type, _inOneDismount, _additional, _amountOf(_count - Left), reward);
    }
}
