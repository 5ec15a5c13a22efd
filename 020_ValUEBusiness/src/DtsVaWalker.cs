/*
 * Converts a parsed Dts tree into an XDtsi tree whose elements know their parent node. Both
 * walkers visit depth first. Visit(node) builds the XDtsi node, makes it current, visits its
 * properties and then its child nodes through Accept, and finally steps back to the parent. The
 * rewriting walker also sends child nodes through FilterNodes, which regroups or renames the
 * children of csisnk, gpios and pads nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common;
using Privito.DeviceTree.Dts;
using Privito.Helpers;
using DtsNode = Privito.DeviceTree.Dts.DtsNode;

namespace ValUE.Business
{
    public class DtsiToXDtsiWalker : IDtsVisitor
    {
        /// <summary>
        /// Parent for elements created during the walk; it is kept across recursive calls, so one
        /// instance walks one tree at a time.
        /// </summary>
        private XDtsiNode _currentNode;

        public XDtsiNode Visit(DtsNode node)
        {
            var children = new List<XDtsiElement>();

            var xNode = new XDtsiNode(node, children, _currentNode);

            // Set before the loops so each property and child node built below gets this node as
            // its parent.
            _currentNode = xNode;

            foreach (DtsProperty prop in node.Properties)
            {
                children.Add(prop.Accept(this));
            }

            foreach (DtsNode dtsNode in node.Nodes)
            {
                children.Add(dtsNode.Accept(this));
            }

            // Steps back to the enclosing node; without this, later siblings would be parented to
            // this one.
            _currentNode = _currentNode.Parent;

            return xNode;
        }

        public XDtsiProperty Visit(DtsProperty prop)
        {
            return new XDtsiProperty(prop, _currentNode);
        }
    }

    public class DtsiToRewritedXDtsiWalker : IDtsVisitor
    {
        private XDtsiNode _currentNode;

        public XDtsiNode Visit(DtsNode node)
        {
            var children = new List<XDtsiElement>();

            var xNode = new XDtsiNode(node, children, _currentNode);

            _currentNode = xNode;

            foreach (DtsProperty prop in node.Properties)
            {
                children.Add(prop.Accept(this));
            }

            foreach (DtsNode dtsNode in FilterNodes(node))
            {
                children.Add(dtsNode.Accept(this));
            }

            _currentNode = _currentNode.Parent;

            return xNode;
        }

        /// <summary>
        /// Lazy iterator, so the rewriting happens as Visit enumerates; tags other than the three
        /// handled keep their children unchanged.
        /// </summary>
        private IEnumerable<DtsNode> FilterNodes(DtsNode node)
        {
            DtsNodeNameInfo node_info = DtsNodeNameInfo.Parse(node);

            if (node_info.TagName == "csisnk")
            {
                foreach (DtsNode vc in node.Nodes.Where(i => !i.Name.StartsWith("VC_")))
                {
                    yield return vc;
                }

                // VC_ children are placed after the others inside one new vcs node, with each
                // underscore becoming @ (VC_0 becomes VC@0); vcs is emitted even when there are no
                // VC_ children.
                var cvs = node.Nodes.Where(i => i.Name.StartsWith("VC_"));

                var vcs = new DtsNode("vcs", cvs.Select(i => new DtsNode(i.Name.Replace("_", "@"), i.Children)));

                yield return vcs;
            }
            else if (node_info.TagName == "gpios")
            {
                foreach (DtsNode gpioNode in node.Nodes)
                {
                    var gpio_node_info = DtsNodeNameInfo.Parse(gpioNode);

                    if (gpio_node_info.TagName.StartsWith("gpio"))
                    {
                        // Example: tag gpio12 with label led becomes led:gpio, followed by @ and
                        // the unit address when present; children whose tag does not start with
                        // gpio are dropped.
                        string name = gpio_node_info.TagName.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');

                        if (!string.IsNullOrEmpty(gpio_node_info.Label))
                        {
                            name = gpio_node_info.Label + ":" + name;
                        }

                        if (gpio_node_info.UnitAddress.HasValue)
                        {
                            name = $"{name}@{gpio_node_info.UnitAddress.Value}";
                        }


                        yield return new DtsNode(name, gpioNode.Children);
                    }
                }
            }
            else if (node_info.TagName == "pads")
            {
                foreach (DtsNode padNode in node.Nodes)
                {
                    var pad_node_info = DtsNodeNameInfo.Parse(padNode);

                    if (pad_node_info.TagName.StartsWith("pads"))
                    {
                        // Only pads children are kept, with each pads in the name becoming pad
                        // (pads3 becomes pad3).
                        yield return new DtsNode(padNode.Name.Replace("pads", "pad"), padNode.Children);
                    }
                }
            }
            else
            {
                foreach (var a in node.Nodes)
                    yield return a;
            }
        }

        public XDtsiProperty Visit(DtsProperty prop)
        {
            return new XDtsiProperty(prop, _currentNode);
        }
    }
}
