namespace WpfApplicationFramework.View.Helper
{
    using System;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;

    /// <summary>
    /// Image control providing similar functionality to Image and optimized to display D3D render outputs.
    /// </summary>
    public class D3DImageEx : D3DImage
    {
        /// <summary>
        /// Whether the rendering event is attached.
        /// </summary>
        private bool m_attachRenderingEvent;

        static Action<IntPtr> nullAction = new Action<IntPtr>((backBuffer) => { });

        /// <summary>
        /// Initializes a new instance of the <see cref="D3DImageEx"/> class.
        /// </summary>
        public D3DImageEx()
            : base()
        {
            this.GetBackBufferDelegate = () => { return this.BackBuffer; };
            this.DrawBackBufferDelegate = nullAction;

            // IsFrontBufferAvailable changed Event
            this.IsFrontBufferAvailableChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.D3DImage_IsFrontBufferAvailableChanged);
        }

        /// <summary>
        /// Front Buffer available changed Event.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">Event Args.</param>
        private void D3DImage_IsFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IntPtr newValue = IntPtr.Zero;
            if (this.IsFrontBufferAvailable)
            {
                newValue = this.GetBackBufferDelegate();
            }

            this.BackBuffer = newValue;
        }

        /// <summary>
        /// Add rendering.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">Event Args.</param>
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            this.Render();
        }

        /// <summary>
        /// Gets or sets Backbuffer.
        /// </summary>
        public IntPtr BackBuffer
        {
            get
            {
                return (IntPtr)GetValue(BackBufferProperty);
            }

            set
            {
                SetValue(BackBufferProperty, value);
            }
        }

        /// <summary>
        /// BackbufferProperty propertychanged.
        /// </summary>
        /// <param name="d">dependency object.</param>
        /// <param name="e">Event Args.</param>
        private static void OnBackBufferPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var image = d as D3DImageEx;

            IntPtr pNewValue = (IntPtr)e.NewValue;
            if (pNewValue != IntPtr.Zero)
            {
                image.Lock();
                image.SetBackBuffer(D3DResourceType.IDirect3DSurface9, pNewValue);
                image.Unlock();
            }

            if (pNewValue != IntPtr.Zero)
            {
                image.AttachRenderingEvent();
            }
            else
            {
                image.DetachRenderingEvent();
            }
        }

        /// <summary>
        /// Gets or sets Dirty Rect.
        /// </summary>
        public Int32Rect DirtyRect
        {
            get
            {
                return (Int32Rect)GetValue(DirtyRectProperty);
            }

            set
            {
                SetValue(DirtyRectProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets get Get BackBuffer Delegate.
        /// </summary>
        public Func<IntPtr> GetBackBufferDelegate
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets drawback BackBuffer Delegate.
        /// </summary>
        public Action<IntPtr> DrawBackBufferDelegate
        {
            get;
            set;
        }

        /// <summary>
        /// Render.
        /// </summary>
        public void Render()
        {
            if (this.IsFrontBufferAvailable)
            {
                try
                {
                    this.Lock();

                    try
                    {
                        DrawBackBufferDelegate(BackBuffer);
                        AddDirtyRect(DirtyRect);
                    }
                    finally
                    {
                        this.Unlock();
                    }

                    if (Rendering != null)
                    {
                        Rendering(this, EventArgs.Empty);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Attach rendering Event.
        /// </summary>
        public void AttachRenderingEvent()
        {
            if (!m_attachRenderingEvent)
            {
                CompositionTarget.Rendering += CompositionTarget_Rendering;
                this.m_attachRenderingEvent = true;
            }
        }

        /// <summary>
        /// Detach rendering Event.
        /// </summary>
        public void DetachRenderingEvent()
        {
            if (this.m_attachRenderingEvent)
            {
                CompositionTarget.Rendering -= CompositionTarget_Rendering;
                this.m_attachRenderingEvent = false;
            }
        }

        /// <summary>
        /// EventHandler.
        /// </summary>
        public event EventHandler Rendering;

        /// <summary>
        /// Identified field.
        /// </summary>
        public static readonly DependencyProperty BackBufferProperty =
            DependencyProperty.Register("BackBuffer", typeof(IntPtr), typeof(D3DImageEx), new UIPropertyMetadata(IntPtr.Zero, OnBackBufferPropertyChanged));

        /// <summary>
        /// Identified field.
        /// </summary>
        public static readonly DependencyProperty DirtyRectProperty =
            DependencyProperty.Register("DirtyRect", typeof(Int32Rect), typeof(D3DImageEx), new UIPropertyMetadata(new Int32Rect()));
    }
}
