/*
 * Lists SDK plugin kinds numbered from 0, with MAX after the last one.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public enum SDK_PLUGIN_TYPE
{
    ND = 0,
    DJ,
    UC,
    DK,
    WDJ,
    MI,
    AZ,
    S360,
    TT,
    OP,
    LX,
    HW,
    BD,
    MAX
};
