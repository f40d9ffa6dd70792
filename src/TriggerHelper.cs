/*
 * A latch that fires ResultEvent the first time CheckCondition sees true and ignores later calls
 * until Reset.
 */
using System;

public class TriggerHelper
{
    public bool Activated { get; private set; }

    public Action ResultEvent;

    public void CheckCondition(bool condition)
    {
        if(!Activated && condition)
        {
            Activated = true;
            if (ResultEvent != null) ResultEvent();
        }
    }

    public void Reset()
    {
        Activated = false;
    }
}
