/* Muestra u oculta la lista que sigue a cada elemento con clase ToggleMenu */
(function(){var a=document.querySelectorAll(".ToggleMenu");for(var i=0;i<a.length;i++){a[i].onclick=function(){var m=this.nextElementSibling;if(m){m.style.display=m.style.display==="none"?"":"none";}return false;};}})();
