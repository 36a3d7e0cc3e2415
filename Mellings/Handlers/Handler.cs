/*
 * Forms a tree of screen elements that each hook the form's KeyDown and MouseDown on construction,
 * so subclasses react to input by overriding the two virtual handlers. Update draws the children
 * in insertion order, and Dispose walks the subtree and unhooks every node.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX.Direct3D;
using System.Windows.Forms;
using System.Collections;
namespace Mellings.Handlers {
	public class InvalidHandlerOpException : Exception {
		public InvalidHandlerOpException(string s) : base(s) { }
	}
	

	public abstract class Handler {
		private Handler parent;
		private ArrayList children = new ArrayList();
		protected Device device;
		private string id;

		protected Mellings.Form1 form;

		public Handler(Device d, Handler p, Form1 form, string id) {
			device = d;
			parent = p;
			this.id = id;
			this.form = form;
			form.KeyDown += new KeyEventHandler(form_KeyDown);
			form.MouseDown+=new MouseEventHandler(form_MouseDown);
		}
		virtual public void Update() {
			foreach (Handler h in children) {
				h.Update();
			}
		}
		virtual public Handler Parent {
			get { return parent; }
		}
		public void Dispose() {
			foreach (Handler h in children) {
				h.Dispose();
			}
			// A new delegate for the same instance and method compares equal, so -= removes the
			// one added in the constructor.
			form.KeyDown -= new KeyEventHandler(form_KeyDown);
			form.MouseDown -= new MouseEventHandler(form_MouseDown);
		}
		public Handler Child(string id) {
			foreach (Handler h in children) {
				if (h.ID == id) {
					return h;
				}
			}
			return null;
		}
		public void AddChild(Handler h) {
			this.children.Add(h);
		}
		public void RemoveChild(Handler h) {
			// Does not Dispose the child, so it stays hooked to the form until something else
			// disposes it.
			this.children.Remove(h);
		}
		public void RemoveAllChildren() {
			foreach (Handler h in children) {
				h.Dispose();
			}
			children = new ArrayList();
		}
		public string ID {
			get { return this.id; }
			set { this.id = value; }
		}

		virtual protected void form_KeyDown(object sender, KeyEventArgs e) { }
		virtual protected void form_MouseDown(object sender, MouseEventArgs e) { }

	}
}
