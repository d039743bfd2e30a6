/*
 * Walks a tree of 2D scene nodes in preorder, depth first, without recursion, using an explicit
 * stack of saved positions. A node's children are visited only when the caller's condition returns
 * true for that node, so a false result prunes its whole subtree. PreorderDFTRun works on
 * indexable lists and saves (index, list) pairs. PreorderDFTGetCores lazily yields each accepted
 * node's RenderCore and saves suspended enumerators.
 */
using System;
using System.Collections.Generic;
using PELLERIX.Chart.DX.Core2D;
using PELLERIX.Chart.DX.Model.Scene2D;

namespace PELLERIX.Chart.DX
{
    public static class TreeTraverser
    {
        public static void PreorderDFTRun(this IList<SceneNode2D> nodes, Func<SceneNode2D, bool> condition,
            Stack<KeyValuePair<int, IList<SceneNode2D>>> stackCache = null)
        {
            // A supplied cache is used as is and should start empty, because any entries already
            // in it would be resumed as parent levels.
            var stack = stackCache ?? new Stack<KeyValuePair<int, IList<SceneNode2D>>>(20);
            int index = -1;
            while (true)
            {
                if (++index < nodes.Count)
                {
                    var node = nodes[index];
                    if (condition(node))
                    {
                        var children = node.ItemsInternal;
                        if (children.Count != 0)
                        {
                            // Saves the parent's position. After the pop, the ++index at the loop
                            // top moves to the next sibling: entering node 2's children pushes (2,
                            // nodes), and returning resumes at index 3.
                            stack.Push(new KeyValuePair<int, IList<SceneNode2D>>(index, nodes));
                            index = -1;
                            nodes = children;
                        }
                    }
                }
                else if (stack.Count == 0)
                {
                    break;
                }
                else
                {
                    var pair = stack.Pop();
                    index = pair.Key;
                    nodes = pair.Value;
                }
            }
        }

        public static IEnumerable<RenderCore2D> PreorderDFTGetCores(this IEnumerable<SceneNode2D> nodes, Func<SceneNode2D, bool> condition,
            Stack<IEnumerator<SceneNode2D>> stackCache = null)
        {
            var stack = stackCache ?? new Stack<IEnumerator<SceneNode2D>>(20);
            IEnumerator<SceneNode2D> enumerator = nodes.GetEnumerator();
            try
            {
                while (true)
                {
                    if (enumerator.MoveNext())
                    {
                        var item = enumerator.Current;
                        if (condition(item))
                        {
                            // The core is yielded before descending, so a parent's core always
                            // comes before its children's. Children are read only after the
                            // consumer resumes the iterator.
                            yield return item.RenderCore;
                            var children = item.ItemsInternal;
                            if (children.Count != 0)
                            {
                                stack.Push(enumerator);
                                enumerator = children.GetEnumerator();
                            }
                        }
                    }
                    else if (stack.Count == 0)
                    {
                        break;
                    }
                    else
                    {
                        // The exhausted child enumerator is disposed before its parent resumes
                        // from where it was suspended.
                        enumerator.Dispose();
                        enumerator = stack.Pop();
                    }
                }
            }
            finally
            {
                // Also runs when the consumer stops early or disposes the iterator. It disposes
                // the current enumerator and every suspended parent.
                enumerator.Dispose();
                while (stack.Count != 0)
                {
                    stack.Pop().Dispose();
                }
            }
        }
    }
}
