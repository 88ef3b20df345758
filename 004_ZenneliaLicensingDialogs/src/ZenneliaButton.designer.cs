namespace Zennelia.Licensing.Dialogs
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;

  /// <summary>
  /// Benutzerdefinierten Button
  /// </summary>
  public class ZenneliaButton : Button
  {
    #region static fields

    private static readonly Color ZenneliaDarkBlue = Color.FromArgb(255, 13, 94, 164);

    private static readonly Color ZenneliaOrange = Color.DarkOrange;

    private static readonly Color ZenneliaGray = Color.Gray;

    #endregion

    #region Constructors

    /// <summary>
    /// Erzeugt einen Zennelia stylten Button
    /// </summary>
    public ZenneliaButton()
    {
      this.FlatStyle = FlatStyle.Flat;
      this.FlatAppearance.BorderSize = 0;
      this.BackColor = ZenneliaDarkBlue;
      this.ForeColor = System.Drawing.Color.White;

      this.MouseEnter += this.OnMouseEnter;
      this.MouseMove += this.OnMouseMove;
      this.MouseLeave += this.OnMouseLeave;
      this.MouseDown += this.OnMouseDown;
      this.MouseUp += this.OnMouseUp;
      this.EnabledChanged += (sender, args) => this.BackColor = this.Enabled ? ZenneliaDarkBlue : ZenneliaGray;
    }

    #endregion

    #region methods

    private void OnMouseUp(object sender, MouseEventArgs e)
    {
      this.BackColor = ZenneliaDarkBlue;
    }

    private void OnMouseDown(object sender, MouseEventArgs e)
    {
      this.BackColor = Color.Gray;
    }

    private void OnMouseLeave(object sender, EventArgs e)
    {
      this.BackColor = ZenneliaDarkBlue;
    }

    private void OnMouseMove(object sender, MouseEventArgs e)
    {
      this.BackColor = ZenneliaOrange;
    }

    private void OnMouseEnter(object sender, EventArgs e)
    {
      this.BackColor = ZenneliaOrange;
    }

    #endregion
  }
}
