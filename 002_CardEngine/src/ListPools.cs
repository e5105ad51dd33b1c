using System.Collections.Generic;
using EVROLIN;
using EVROLIN.Navigation;
using UnityEngine.Pool;

/// <summary>
/// Shared pools of lists; a list comes back empty.
/// </summary>
public static class ListPools
{
    public static readonly ObjectPool<List<NavigationNode>> navigationCellPool = new ObjectPool<List<NavigationNode>>(() => new List<NavigationNode>(), null, list => list.Clear());

    public static readonly ObjectPool<List<ICharacter>> characterPool = new ObjectPool<List<ICharacter>>(() => new List<ICharacter>(), null, list => list.Clear());
}
