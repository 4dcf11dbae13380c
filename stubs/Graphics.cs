// Stand-in for the handheld SDK's graphics (Sce.PlayStation.Core.Graphics): the device screen is 960x544.
// It draws nothing: shaders, vertex buffers and draw calls are accepted and dropped.
using System;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.Core.Graphics
{
	public enum BlendFuncMode { Add = 0 }
	public enum BlendFuncFactor { SrcAlpha = 4, OneMinusSrcAlpha = 5 }
	public enum DrawMode { Triangles = 3 }
	public enum EnableMode { Blend = 4, All = 127 }
	public enum VertexFormat { Float2 = 257, Float4 = 259 }

	public struct BlendFunc
	{
		public BlendFunc(BlendFuncMode mode, BlendFuncFactor srcFactor, BlendFuncFactor dstFactor) { }
	}

	public class GraphicsContext : IDisposable
	{
		public ImageRect GetViewport() { return new ImageRect(0, 0, Device.Width, Device.Height); }
		public void Enable(EnableMode mode) { }
		public void Disable(EnableMode mode) { }
		public void SetBlendFunc(BlendFunc func) { }
		public void SetShaderProgram(ShaderProgram program) { }
		public void SetVertexBuffer(int index, VertexBuffer buffer) { }
		public void DrawArrays(DrawMode mode, int first, int count) { }
		public void Dispose() { }
	}

	public class ShaderProgram : IDisposable
	{
		/// <summary>
		/// The file name is ignored and nothing is read, unlike the SDK, which loads the compiled
		/// shader program from that file.
		/// </summary>
		public ShaderProgram(string fileName) { }
		public void SetAttributeBinding(int index, string name) { }
		public void Dispose() { }
	}

	public class VertexBuffer : IDisposable
	{
		public VertexBuffer(int vertexCount, params VertexFormat[] formats) { }
		public void SetVertices(Array vertices) { }
		public void Dispose() { }
	}
}
