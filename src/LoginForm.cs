using System;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace Assembly_CSharp {
    /// <summary>
    /// Sign-in window opened by Program.Main. DialogResult is OK only once the API accepted the
    /// credentials and the session token and key are saved.
    /// </summary>
    public class LoginForm : Form {
        private System.ComponentModel.IContainer components = null;
        private Label userLabel;
        private TextBox userBox;
        private Label passwordLabel;
        private TextBox passwordBox;
        private Label errorLabel;
        private Button loginButton;

        public LoginForm() {
            InitializeComponent();
            // Prefills the last saved user name; the password is always typed again.
            this.userBox.Text = Config.GetAuthUser();
        }

        private void loginButton_Click(object sender, EventArgs e) {
            string user = this.userBox.Text.Trim();
            string password = this.passwordBox.Text;
            // Only the user name is trimmed, so a password of spaces passes this check.
            if (user == "" || password == "") {
                this.errorLabel.Text = "Veuillez saisir votre identifiant et votre mot de passe.";
                return;
            }
            this.errorLabel.Text = "";
            this.loginButton.Enabled = false;
            this.Cursor = Cursors.WaitCursor;
            // Waits for the answer before the button is enabled again.
            string answer = Program.sendJSONRequestAsync(Config.api_login, new M360Login(user, password)).Result;
            this.Cursor = Cursors.Default;
            this.loginButton.Enabled = true;
            // Any null answer is reported as wrong credentials.
            if (answer == null) {
                this.errorLabel.Text = "Identifiants incorrects.";
                return;
            }
            dynamic session = JsonConvert.DeserializeObject(answer);
            Config.SetAuthUser(user);
            Config.SetAuthCookie((string)session.token);
            // A missing apiKey is stored as an empty string; the token is saved as read.
            Config.SetAPIKey((string)session.apiKey ?? "");
            // OK is set only after the session is saved.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.userLabel = new Label();
            this.userBox = new TextBox();
            this.passwordLabel = new Label();
            this.passwordBox = new TextBox();
            this.errorLabel = new Label();
            this.loginButton = new Button();
            this.SuspendLayout();
            // 
            // userLabel
            // 
            this.userLabel.AutoSize = true;
            this.userLabel.Location = new Point(12, 15);
            this.userLabel.Name = "userLabel";
            this.userLabel.Size = new Size(96, 13);
            this.userLabel.TabIndex = 0;
            this.userLabel.Text = "Nom d'utilisateur :";
            // 
            // userBox
            // 
            this.userBox.Location = new Point(12, 31);
            this.userBox.Name = "userBox";
            this.userBox.Size = new Size(296, 20);
            this.userBox.TabIndex = 1;
            // 
            // passwordLabel
            // 
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new Point(12, 62);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new Size(80, 13);
            this.passwordLabel.TabIndex = 2;
            this.passwordLabel.Text = "Mot de passe :";
            // 
            // passwordBox
            // 
            this.passwordBox.Location = new Point(12, 78);
            this.passwordBox.Name = "passwordBox";
            this.passwordBox.PasswordChar = '*';
            this.passwordBox.Size = new Size(296, 20);
            this.passwordBox.TabIndex = 3;
            // 
            // errorLabel
            // 
            this.errorLabel.ForeColor = Color.Red;
            this.errorLabel.Location = new Point(12, 106);
            this.errorLabel.Name = "errorLabel";
            this.errorLabel.Size = new Size(296, 30);
            this.errorLabel.TabIndex = 4;
            // 
            // loginButton
            // 
            this.loginButton.Location = new Point(198, 140);
            this.loginButton.Name = "loginButton";
            this.loginButton.Size = new Size(110, 23);
            this.loginButton.TabIndex = 5;
            this.loginButton.Text = "Se connecter";
            this.loginButton.UseVisualStyleBackColor = true;
            this.loginButton.Click += new EventHandler(this.loginButton_Click);
            // 
            // LoginForm
            // 
            this.AcceptButton = this.loginButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(320, 175);
            this.Controls.Add(this.loginButton);
            this.Controls.Add(this.errorLabel);
            this.Controls.Add(this.passwordBox);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.userBox);
            this.Controls.Add(this.userLabel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "LoginForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Connexion";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
