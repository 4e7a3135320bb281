/*
 * Contract for reusable cell data: each item carries a settable integer index.
 */
using System;

public interface IReuseCellData
{
    int Index
    {
        get;
        set;
    }
}
