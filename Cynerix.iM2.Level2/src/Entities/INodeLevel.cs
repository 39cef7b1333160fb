/*
 * Contract for a node that lists its next-level nodes, given a dictionary that maps nodes to
 * integers.
 */
using System.Collections.Generic;
using Cynerix.iM2.Level2.Utils;

namespace Cynerix.iM2.Level2.Entities
{
    public interface INodeLevel
    {
        List<INodeLevel> GetNextLevelNodes(Dictionary<INodeLevel, int> nodeLevelDictionary);
    }
}
