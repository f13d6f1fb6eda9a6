/*
 * Builds a quiz from dynamic JSON data. It first sets the quiz's local folder from its id, then
 * lets the base class load the shared fields, then copies the intro and outro texts and colors and
 * the tree of questions and answers. Each background image link that is present becomes a
 * Downloadable added to the inherited items list, with a local path inside that folder.
 */
using System;
using System.Collections.Generic;
using Assembly_CSharp;
using Newtonsoft.Json; 

[Serializable]
public class QuizzDescriptor : MTDownloadableItem{


	public string introText;
	public SerializableColor introColor;
	public string outroText;
	public SerializableColor outroColor;
	public List<Question> questions;


	public void LoadJson(dynamic data){



		// This path ends with the id and a slash, so file names can be appended directly. It is
		// set before the base load and before any local URL is built.
		remote_path = Config.remote_folder + Config.folder_quizzes +"/"+data.id+"/";

		base.LoadJson((object)data);

		introText = data.introText;
		outroText = data.outroText;

		introColor =  System.Drawing.ColorTranslator.FromHtml((string)data.introColor);
		outroColor =  System.Drawing.ColorTranslator.FromHtml((string)data.outroColor);


		// The list is replaced on every call, so it is empty when the data has no questions.
		questions = new List<Question>();
		if(data.questions != null){
			
			foreach (var q in data.questions) {

				Question question = new Question();

				question.caption = q.caption;
				question.id = q.id;
				question.color = System.Drawing.ColorTranslator.FromHtml((string)q.color);


				if(q.links.background != null) {
					Downloadable item = new Downloadable();
					item.localUrl = remote_path + "questionBackground_" + q.id + "_.jpg";
					item.remoteUrl = q.links.background;
					// Only question backgrounds set fileSize to -1. The intro and outro items
					// leave it unset.
					item.fileSize = -1;
					this.items.Add (item);
				}

				foreach (var a in q.answers) {
					
					Answer answer = new Answer();
					answer.id = a.id;
					answer.caption = a.caption;
					answer.isTrue = a.isTrue;
					question.answers.Add (answer);
				}

				questions.Add (question);
				

			}

		}


	
		// Intro and outro images use fixed file names in the quiz folder.
		if(data.links.introBackground != null) {
			Downloadable item = new Downloadable();
			item.remoteUrl = data.links.introBackground;
			item.localUrl = remote_path + "introBackground.jpg";
			this.items.Add (item);
		}

		if(data.links.outroBackground != null) {
			Downloadable item = new Downloadable();
			item.remoteUrl = data.links.outroBackground;
			item.localUrl = remote_path + "outroBackground.jpg";
			this.items.Add (item);
		}


	}

}
