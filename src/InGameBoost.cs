/*
 * Base in-game boost: subclasses must implement Activate; selection, Cancel and TearDown otherwise
 * do nothing.
 */
using UnityEngine;


public abstract class InGameBoost : Boost
{
    public abstract void Activate();

    public virtual void HandleSpaceSelected(GameBoardSpace selectedSpace)
    {

    }

    public virtual void Cancel()
    {

    }

    public virtual void TearDown()
    {

    }
}
