/*
 * Builds a generic tree where each node holds a value, a parent link and a linked list of
 * children. Enumerating a node yields only its direct children, not the whole subtree.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MFPAdminInterface
{
    [Serializable]
    public class MyTreeNode<T> : IEnumerable<MyTreeNode<T>>
    {
        public T Name { get; set; }
        public MyTreeNode<T> Parent { get; set; }
        public ICollection<MyTreeNode<T>> Children { get; set; }

        public MyTreeNode()
        {
            Children = new LinkedList<MyTreeNode<T>>();
        }

        public MyTreeNode(T folderName)
        {
            this.Name = folderName;
            Children = new LinkedList<MyTreeNode<T>>();
        }


        public void Add(Object ob)
        {

        }

        public MyTreeNode<T> AddChild(T child)
        {
            // Setting Parent here keeps the back-link consistent; adding a node to Children
            // directly leaves its Parent null.
            MyTreeNode<T> childNode = new MyTreeNode<T>(child) { Parent = this };
            this.Children.Add(childNode);
            return childNode;
        }

        public IEnumerator<MyTreeNode<T>> GetEnumerator()
        {
            return this.Children.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
