// Stand-in for Irony.Interpreter (Irony.Interpreter.Ast.AstNode): the base of the AST nodes that
// Irony's AstBuilder (package Irony 1.5.3) creates and initialises after their children.
using System.Collections.Generic;
using Irony.Ast;
using Irony.Parsing;

namespace Irony.Interpreter.Ast
{
    public class AstNode : IAstNodeInit
    {
        /// <summary>Gets the child nodes added through <see cref="AddChild"/>, in order.</summary>
        public List<AstNode> ChildNodes { get; } = new List<AstNode>();

        public BnfTerm Term { get; set; }

        /// <summary>Gets or sets the node's text; by default the name of its grammar term.</summary>
        public string AsString { get; set; }

        public virtual void Init(AstContext context, ParseTreeNode treeNode)
        {
            this.Term = treeNode.Term;
            this.AsString = this.Term == null ? this.GetType().Name : this.Term.Name;
            treeNode.AstNode = this;
        }

        /// <summary>Adopts the AST node already built for a child parse node.</summary>
        protected AstNode AddChild(string role, ParseTreeNode childParseNode)
        {
            var child = (AstNode)childParseNode.AstNode;
            this.ChildNodes.Add(child);
            return child;
        }

        public override string ToString() => this.AsString;
    }

    /// <summary>A node holding all its mapped child nodes.</summary>
    public class StatementListNode : AstNode
    {
        public override void Init(AstContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);
            foreach (var child in treeNode.GetMappedChildNodes())
            {
                this.AddChild(string.Empty, child);
            }
        }
    }
}
