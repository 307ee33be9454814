using System;
using System.Windows.Forms;

namespace M51
{
    class MainForm : Form
    {
        ListBox List;
        Button Open;

        public MainForm()
        {
            Text = "M51";

            List = new ListBox();
            List.Dock = DockStyle.Fill;
            List.HorizontalScrollbar = true;

            Open = new Button();
            Open.Text = "Otevřít zadání…";
            Open.Dock = DockStyle.Top;
            Open.Click += OpenClick;

            // The last control added is docked first, so the button takes the top edge and the
            // list fills the rest.
            Controls.Add(List);
            Controls.Add(Open);
        }

        private void OpenClick(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "Vyberte soubory zadání";
            ofd.Filter = "Zadání (*.in)|*.in";
            ofd.Multiselect = true;
            if (ofd.ShowDialog() != DialogResult.OK)
                return;

            // Each file is solved on its own and listed after the ones before it.
            foreach (string path in ofd.FileNames)
                new Tower(path).PrintResult(List);
        }
    }
}
