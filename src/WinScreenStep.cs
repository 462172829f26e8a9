/*
 * Base step: TurnOn starts it, TurnOff raises OnStepOver to advance.
 */
using System;

public class WinScreenStep
{
    protected WinScreenStep()
    {
    }

    public event Action OnStepOver;

    public virtual void TurnOn()
    {
    }

    public void TurnOff()
    {
        OnStepOver();
    }
}
