/*
 * Loads the quiz list from Program.GetQuizzes and queues image downloads for each quiz with a
 * positive id: its thumbnail, intro and outro backgrounds, and each question's background. The
 * quiz count is added to itemsTotal and itemsDone advances per quiz, which gives the progress
 * totals. The shared downloadQueue and existingFiles are changed only under locks.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Newtonsoft.Json;
using SharpAdbClient;

namespace Assembly_CSharp
{
	public partial class UpdateForm : Form
	{
		private void LoadQuizzes()
		{
			this.Log("Searching quizzes");
			dynamic quizzes = Program.GetQuizzes();
			// A null result leaves itemsTotal and threadsRequestsDone unchanged, so this request
			// is not counted as done.
			if (quizzes != null)
			{
				this.itemsTotal += quizzes.Count;
				this.threadsRequestsDone++;
				if (Directory.Exists(Config.GetLocalFolder(true) + Config.folder_quizzes))
				{
					// Records every file already under the quizzes folder, searched recursively;
					// the lock guards the shared list against other threads.
					lock (this.existingFiles) this.existingFiles.AddRange(Directory.GetFiles(Config.GetLocalFolder(true) + Config.folder_quizzes, "*", SearchOption.AllDirectories).ToList<string>());
				}
				foreach (dynamic quiz in quizzes)
				{
                    if ((int)quiz.id > 0)
                    {
						// For quiz 7 the thumbnail path is separator, folder_quizzes, separator,
						// 7, separator, thumb.jpg, a path relative to the local folder.
						string quizFolder = Path.DirectorySeparatorChar + Config.folder_quizzes + Path.DirectorySeparatorChar + quiz.id;
						string thumbPath = quizFolder + Path.DirectorySeparatorChar + "thumb.jpg";
						if (quiz.links.thumbnail != null)
						{
							lock (this.downloadQueue) this.downloadQueue.Add(new M360Download(this, thumbPath, (string)quiz.links.thumbnail, (string)quiz.name, 0L));
						}
						if (quiz.links.introBackground != null)
						{
							lock (this.downloadQueue) this.downloadQueue.Add(new M360Download(this, quizFolder + Path.DirectorySeparatorChar + "introBackground.jpg", (string)quiz.links.introBackground, (string)quiz.name, 0L));
						}
						if (quiz.links.outroBackground != null)
						{
							lock (this.downloadQueue) this.downloadQueue.Add(new M360Download(this, quizFolder + Path.DirectorySeparatorChar + "outroBackground.jpg", (string)quiz.links.outroBackground, (string)quiz.name, 0L));
						}
						foreach (dynamic question in quiz.questions)
						{
							if (question.links.background != null)
							{
								lock (this.downloadQueue) this.downloadQueue.Add(new M360Download(this,
									quizFolder + Path.DirectorySeparatorChar + "questionBackground_" + question.id + "_.jpg",
									(string)question.links.background, (string)quiz.name));
							}
						}
						// Cancellation is checked once per quiz, after its downloads are queued,
						// and returning skips itemsDone for that quiz.
						if (this.cancel || this.updateWorkerHandler.CancellationPending)
						{
							return;
						}
					}
					// Also reached for quizzes with a non-positive id, so itemsDone can reach the
					// Count added to itemsTotal.
					this.itemsDone++;
				}
			}
		}

	}
}
